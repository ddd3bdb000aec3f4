/*
 * Drives the start menu. On Start it shows a native icon ad and subscribes to the rating-success
 * event. It also asks GameData whether to show the rating prompt, restores the scroll position of
 * Rect/Content, localizes the rate button and logo, and starts the menu music. The buttons load
 * the choose-car or doll machine scene, open the shared settings panel or request a rating.
 * OnDestroy writes the scroll position back to GameData, so the list reopens where it was left.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


public class UI_Start : MonoBehaviour
{
    private ParentalGate parentalgate;
    void Start()
    {
        PluginManager.Instance.ShowNativeIconAd();
        PluginManager.Instance.OnRateusSuccedEvent += new System.Action(rateusSucceed);
        GameData.Instance.isShowEvalute();
        // Rect/Content must exist under this object; Find returns null otherwise and the chained
        // GetComponent call throws.
        transform.Find("Rect/Content").GetComponent<RectTransform>().anchoredPosition = GameData.Instance.contentPos;
        ChangeSign();
        //播放音效
        AudioPlayer.Instance.PlayBgMusic("bgm_ui");
    }

    void Update()
    {

    }

    public void GameBtnClick(Button button)
    {
        //音效
        AudioPlayer.Instance.PlayUIButtonSound();
        // The clicked button's GameObject name is what is stored as the chosen car.
        GameData.Instance.chooseCar = button.name;
        SceneManager.LoadScene("choosecar");
    }

    public void ChangeSign()
    {
        // The logo sprite path is built from the current language name, e.g. logo_ plus that name
        // under Image/logo; SetNativeSize then resizes the image to the loaded sprite.
        transform.Find("btn_evalute/txt_evalute").GetComponent<Text>().text = LanguageManager.instance.GetTargetStr("Rate Us");
        transform.Find("btn_evalute/txt_evalute").GetComponent<Text>().font = LanguageManager.instance.GetFont();
        transform.Find("sign").GetComponent<Image>().sprite = Resources.Load<Sprite>("Image/logo/logo_" + LanguageManager.instance.GetLanguageName());
        transform.Find("sign").GetComponent<Image>().SetNativeSize();
    }

    public void ParentBtnClick(Button button)
    {
        AudioPlayer.Instance.PlayUIButtonSound();
        // The settings panel is moved under this scene's Canvas. Its scale is reset to 1 and both
        // offsets are set to zero, so it fills its anchor area there.
        GameSettingCon.instance.gameObject.transform.SetParent(GameObject.Find("Canvas").transform);
        GameSettingCon.instance.gameObject.transform.localScale = new Vector3(1,1,1);
        GameSettingCon.instance.GetComponent<RectTransform>().offsetMax = Vector2.zero;
        GameSettingCon.instance.GetComponent<RectTransform>().offsetMin = Vector2.zero;
        GameSettingCon.instance.normalSetting();
        GameSettingCon.instance.gameObject.SetActive(true);
    }
    
    public void EvaluteBtnClick(Button button)
    {
        AudioPlayer.Instance.PlayUIButtonSound();
        AnalyAdapter.getInstance().rateus();
    }
    /// <summary>
    /// Both gate handlers unsubscribe from the gate before destroying its object; only agreement
    /// opens the store rating page.
    /// </summary>
    void OnParentAgree()
    {
        OpenWebPage.instance.OpenEvaluationAppstore();
        parentalgate.onParentAgree -= OnParentAgree;
        parentalgate.onParentNotAgree -= OnParentNotAgree;
        Destroy(parentalgate.gameObject);
    }
    void OnParentNotAgree()
    {
        parentalgate.onParentAgree -= OnParentAgree;
        parentalgate.onParentNotAgree -= OnParentNotAgree;
        Destroy(parentalgate.gameObject);
    }

    void OnDestroy()
    {
        GameData.Instance.contentPos = transform.Find("Rect/Content").GetComponent<RectTransform>().anchoredPosition;
        // Removing with a new delegate of the same method works, because delegates compare by
        // target and method.
        PluginManager.Instance.OnRateusSuccedEvent -= new System.Action(rateusSucceed);
    }
    public void DollMachineBtnClick(Button button)
    {
        AudioPlayer.Instance.PlayUIButtonSound();
        SceneManager.LoadScene("Dollmachine");
    }
    void rateusSucceed()
    {
        // Unsubscribing here means only one success is handled. Setting "Evalute" to 1 stops
        // GameData from prompting again, and the locks are then refreshed.
        PluginManager.Instance.OnRateusSuccedEvent -= new System.Action(rateusSucceed);
        PlayerPrefs.SetInt("Evalute",1);
        LockCon.instance.RefreshLock();

    }
}
