using UnityEngine;

/// <summary>
/// The object kept across scenes that holds the parents' settings panel, its child `GameSetting`.
/// Made the first time it is asked for.
/// </summary>
public class GameManager : MonoBehaviour
{
    private static GameManager _instance;

    public static GameManager instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = new GameObject("GameManager");
                DontDestroyOnLoad(go);
                _instance = go.AddComponent<GameManager>();
                GameSettingCon.Create(go.transform);
            }
            return _instance;
        }
    }
}
