/*
 * A dirt overlay that counts each brush entry and fades by 0.49 alpha; from full alpha, two passes
 * leave about 0.02.
 */
using UnityEngine;
using DG.Tweening;
public class maskCollider : MonoBehaviour
{
    public int brushNum = 0;
    void OnTriggerEnter2D(Collider2D collision)
    {
        if (collision.name == "brush")
        {
            float currentAlpha = GetComponent<UnityEngine.UI.Image>().color.a;
            brushNum++;
            GetComponent<UnityEngine.UI.Image>().DOFade(currentAlpha - 0.49f, 0.5f);
        }
    }
}
