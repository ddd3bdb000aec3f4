/*
 * A water droplet on the car that the spray reveals and the rag wipes away, keeping
 * UI_cleancar.waterNum as a count of visible droplets. isHidden makes each reveal and each wipe
 * count once, and a wiped droplet is deactivated after its fade, so it triggers no more.
 */
using UnityEngine;
using DG.Tweening;
public class littlewaterCollider : MonoBehaviour
{
    UI_cleancar gameC;
    private bool isHidden = true;
    // Start is called before the first frame update
    void Start()
    {
        gameC = GameObject.Find("Canvas").GetComponent<UI_cleancar>();
    }

    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.transform.name == "rag")
        {
            if (!isHidden)
            {
                isHidden = true;
                transform.GetComponent<UnityEngine.UI.Image>().DOFade(0, 0.5f).OnComplete(() =>
                 {
                     gameObject.SetActive(false);
                 });
                gameC.waterNum--;
            }
        }
        else if (collision.transform.name == "spray")
        {
            if (isHidden)
            {
                isHidden = false;
                transform.GetComponent<UnityEngine.UI.Image>().DOFade(1, 0.5f);
                gameC.waterNum++;
            }
        }
    }
}
