/*
 * Splash scene: it turns on GameManager's GameSetting child so GameSettingCon can refresh its
 * text, hides it again and runs the purchase check. After two seconds it loads the Start scene.
 * When the scene is destroyed, five named sounds are stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class UI_startAnimation : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The settings object is activated before RefreshText and hidden right after, so its text
        // is set before anyone opens it.
        GameManager.instance.transform.Find("GameSetting").gameObject.SetActive(true);
        GameSettingCon.instance.RefreshText();
        GameSettingCon.instance.gameObject.SetActive(false);
        IapManager.instance.CheckIAP();
        StartCoroutine(PlayAnimationVoice());
    }
    // 语言动画
    IEnumerator PlayAnimationVoice()
    {
        yield return new WaitForSeconds(2.0f);
        SceneManager.LoadScene("Start");
    }

    void OnDestroy()
    {
        AudioPlayer.Instance.StopSound("pass_ball1");
        AudioPlayer.Instance.StopSound("pass_ball2");
        AudioPlayer.Instance.StopSound("loading");
        AudioPlayer.Instance.StopSound("girl_laugh");
        AudioPlayer.Instance.StopSound("boy_laugh");
    }
}
