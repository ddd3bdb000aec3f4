/*
 * Holds shared game state in a singleton created on first access: the current truck info, the
 * chosen car name, a saved scroll position and a gold count kept in PlayerPrefs. isShowEvalute
 * decides when the rating prompt appears. While "Evalute" is still 0 and CalculateTime allows it,
 * each call raises a counter, and the fourth such call shows the prompt, resets the counter and
 * stores the current time.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class GameData
{

    private static GameData _instance;

    public static GameData Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameData();
            }

            return _instance;
        }
    }

    public TruckInfo curTruckInfo;
    public string chooseCar = string.Empty;
    public Vector2 contentPos = new Vector2(2891.3f, 0);
    /// <summary>
    /// In-memory count of qualifying isShowEvalute calls; it is not saved, so it starts again from
    /// 0 on each run.
    /// </summary>
    private int GameTime;

    private GameData()
    {
        curTruckInfo = new TruckInfo(); 
    }

    public void AddGoldNum(int num)
    {
        // A missing key reads as 0, so the first add starts from zero.
        int _num = PlayerPrefs.GetInt("goldnum");
        _num = _num + num;
        PlayerPrefs.SetInt("goldnum", _num);
    }

    public int GetGoldNum()
    {
        int _num = PlayerPrefs.GetInt("goldnum");
       
        return _num;
    }

    public void isShowEvalute()
    {
        if (PlayerPrefs.GetInt("Evalute") == 0)
        {
            if (CalculateTime(PlayerPrefs.GetString("EvaluteTime")))
            {
                if (GameTime > 2)
                {
                    GameTime = 0;
                    UIManager.instance.ShowLorroFenEvalute(GameObject.Find("Canvas").transform);
                    PlayerPrefs.SetString("EvaluteTime", System.DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss"));
                }
                else
                {
                    GameTime++;
                }
            }
        }


    }

    /// <summary>
    /// Returns true when no time is stored, the text does not parse, or at least one whole day has
    /// passed; a stamp 23 hours old gives Days 0 and false.
    /// </summary>
    private bool CalculateTime(string time)
    {
        //上次记录的打开评价界面的时间
        DateTime dataTime;

        if (time == string.Empty || !DateTime.TryParse(time, out dataTime))
        {
            return true;
        }

        if ((DateTime.Now - Convert.ToDateTime(time)).Days < 1)
        {
            return false;
        }

        return true;
    }
}
