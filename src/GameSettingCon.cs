using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The parents' settings panel, the `GameSetting` child of the kept GameManager. A scene shows it
/// by moving it under its own Canvas; its close button hides it and takes it back under the
/// GameManager, so that it outlives the scene.
/// </summary>
public class GameSettingCon : MonoBehaviour
{
    private static GameSettingCon _instance;

    public static GameSettingCon instance
    {
        get
        {
            if (_instance == null)
            {
                // Making the GameManager makes the panel; a panel lost with a scene is made again.
                Transform manager = GameManager.instance.transform;
                if (_instance == null)
                {
                    Create(manager);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// Builds the hidden panel under parent: a backdrop that takes every touch, and the page
    /// `normal` with its title and close button.
    /// </summary>
    public static void Create(Transform parent)
    {
        UIManager ui = UIManager.instance;
        GameObject go = ui.NewFullScreen("GameSetting", parent, new Color(0, 0, 0, 0.5f));
        _instance = go.AddComponent<GameSettingCon>();

        GameObject page = ui.NewUI("normal", go.transform, Vector2.zero, new Vector2(1000, 700));
        ui.AddImage(page, "Image/UI/setting_bg", true);
        ui.AddText(ui.NewUI("txt_title", page.transform, new Vector2(0, 250), new Vector2(900, 150)), "", 60);
        ui.AddButton(page.transform, "btn_close", new Vector2(0, -250), "Close", _instance.CloseBtnClick);

        _instance.RefreshText();
        go.SetActive(false);
    }

    /// <summary>
    /// Sets the panel's texts and font for the current language.
    /// </summary>
    public void RefreshText()
    {
        SetText("normal/txt_title", "Parents' Settings");
        SetText("normal/btn_close/text", "Close");
    }

    private void SetText(string path, string key)
    {
        Text text = transform.Find(path).GetComponent<Text>();
        text.text = LanguageManager.instance.GetTargetStr(key);
        text.font = LanguageManager.instance.GetFont();
    }

    /// <summary>
    /// Opens the panel at its first page.
    /// </summary>
    public void normalSetting()
    {
        transform.Find("normal").gameObject.SetActive(true);
    }

    public void CloseBtnClick()
    {
        gameObject.SetActive(false);
        transform.SetParent(GameManager.instance.transform, false);
    }
}
