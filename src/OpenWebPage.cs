using UnityEngine;

/// <summary>
/// Opens store and web pages in the browser.
/// </summary>
public class OpenWebPage
{
    private const string StoreURL = "https://play.google.com/store/apps/details?id=";

    private static OpenWebPage _instance;

    public static OpenWebPage instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new OpenWebPage();
            }
            return _instance;
        }
    }

    /// <summary>
    /// This game's page in the store, where it can be rated.
    /// </summary>
    public void OpenEvaluationAppstore()
    {
        OpenPage(StoreURL + Application.identifier);
    }

    public void OpenPage(string url)
    {
        Application.OpenURL(url);
    }
}
