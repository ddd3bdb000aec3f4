/*
 * Shows this tip panel on its first three scene starts and hides it after that or when its quit
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class dollmachineTip : MonoBehaviour
{
    void Start()
    {
        // An unset key reads as 0, so stored counts 0, 1 and 2 show the tip and raise the count;
        // from the fourth start on, 3 hides it.
        if (PlayerPrefs.GetInt("dollTip") < 3)
        {
            int tiptime = PlayerPrefs.GetInt("dollTip");
            tiptime++;
            PlayerPrefs.SetInt("dollTip", tiptime);
            this.gameObject.SetActive(true);
        }
        else
        {
            this.gameObject.SetActive(false);
        }
    }

    public void QuitBtnClick(Button button)
    {
        //音效
        AudioPlayer.Instance.PlayUIButtonSound();
        this.gameObject.SetActive(false);
    }
}
