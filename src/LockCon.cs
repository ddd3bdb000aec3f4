using UnityEngine;

/// <summary>
/// The start menu's lock marks: shown while the game has not been rated (PlayerPrefs "Evalute"
/// 0), hidden once it has (1). Sits in the Start scene with the marks in locks.
/// </summary>
public class LockCon : MonoBehaviour
{
    public static LockCon instance;

    public GameObject[] locks;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        RefreshLock();
    }

    public void RefreshLock()
    {
        bool locked = PlayerPrefs.GetInt("Evalute") == 0;
        foreach (GameObject mark in locks)
        {
            mark.SetActive(locked);
        }
    }
}
