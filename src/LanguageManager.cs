using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The player's language, taken from the system language, and the strings and font for it.
/// </summary>
public class LanguageManager
{
    private static LanguageManager _instance;

    public static LanguageManager instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new LanguageManager();
            }
            return _instance;
        }
    }

    // The translations shipped, by key: simplified then traditional Chinese.
    private readonly Dictionary<string, string[]> chinese = new Dictionary<string, string[]>
    {
        { "Rate Us", new[] { "给我们评分", "給我們評分" } },
        { "Parents' Settings", new[] { "家长设置", "家長設置" } },
        { "Close", new[] { "关闭", "關閉" } },
        { "Do you like this game? Please rate it!", new[] { "喜欢这个游戏吗？请给我们评分！", "喜歡這個遊戲嗎？請給我們評分！" } },
        { "Later", new[] { "以后再说", "以後再說" } },
        { "Level Up", new[] { "升级", "升級" } },
    };

    /// <summary>
    /// "ChineseSimplified", "ChineseTraditional" or "English".
    /// </summary>
    public string GetLanguageName()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
            case SystemLanguage.ChineseSimplified:
                return "ChineseSimplified";
            case SystemLanguage.ChineseTraditional:
                return "ChineseTraditional";
            default:
                return "English";
        }
    }

    /// <summary>
    /// The string for key in the current language; the key itself where no translation is shipped.
    /// </summary>
    public string GetTargetStr(string key)
    {
        string[] texts;
        string language = GetLanguageName();
        if (language != "English" && chinese.TryGetValue(key, out texts))
        {
            return language == "ChineseSimplified" ? texts[0] : texts[1];
        }
        return key;
    }

    public Font GetFont()
    {
        if (GetLanguageName() == "English")
        {
            return Resources.Load<Font>("Font/English");
        }
        return Resources.Load<Font>("Font/ChineseSimplified");
    }
}
