// Stands in for PlayerPrefsX, the PlayerPrefs extension script that stores arrays.
// Only string arrays. Encoding of our own: "<key>#count" holds the length, "<key>#<i>" element i.
using UnityEngine;

/// <summary>
/// String arrays kept in PlayerPrefs.
/// </summary>
public static class PlayerPrefsX
{
    private static string CountKey(string key)
    {
        return key + "#count";
    }

    private static string ElementKey(string key, int index)
    {
        return key + "#" + index;
    }

    /// <summary>
    /// Saves the array under key, replacing what was there.
    /// </summary>
    public static void SetStringArray(string key, string[] values)
    {
        int oldCount = PlayerPrefs.GetInt(CountKey(key), 0);
        for (int i = values.Length; i < oldCount; i++)
        {
            PlayerPrefs.DeleteKey(ElementKey(key, i));
        }
        PlayerPrefs.SetInt(CountKey(key), values.Length);
        for (int i = 0; i < values.Length; i++)
        {
            PlayerPrefs.SetString(ElementKey(key, i), values[i] ?? "");
        }
    }

    /// <summary>
    /// The array saved under key; an empty array when none was saved.
    /// </summary>
    public static string[] GetStringArray(string key)
    {
        int count = PlayerPrefs.GetInt(CountKey(key), 0);
        string[] values = new string[count];
        for (int i = 0; i < count; i++)
        {
            values[i] = PlayerPrefs.GetString(ElementKey(key, i), "");
        }
        return values;
    }
}
