/*
 * Tracks whether one foam spot is covered. A collider named bubble fades the spot in and raises
 * the shared bubbleNum on UI_cleancar, while a child of spray fades it out and lowers the count.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class bubbleC : MonoBehaviour
{
  private bool isFoamed;
  private UI_cleancar gameC;

  void Start()
  {
    gameC = GameObject.Find("Canvas").GetComponent<UI_cleancar>();
  }


  private void OnTriggerEnter2D(Collider2D collision)
  {
    if (collision.transform.name == "bubble")
    {
      if (isFoamed==false)
      {
        isFoamed = true;

        transform.GetComponent<Image>().DOFade(1, 0.5f);

        gameC.bubbleNum++;
      }
    }
    else if (collision.transform.parent.name == "spray")
    {
        if (isFoamed==true)
        {
          isFoamed = false;

          transform.GetComponent<Image>().DOFade(0, 0.5f);

          gameC.bubbleNum--;
          // Below five covered spots, the car's mud layer fades out.
          if (gameC.bubbleNum<5)
          {
              gameC.mainTrans.GetChild(0).Find("mud").GetComponent<Image>().DOFade(0, 0.5f);
          }
      }
    }
  }
}
