/*
 * Tests the splash, the Start menu's buttons, the gold counter, the rating prompt and the settings
 * panel. World.Open with no name starts at the splash, and with "Start" opens the menu directly.
 * Visit reloads Start and runs one frame, which counts as a return visit for the rating prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests
{
    [Fact]
    public void SplashMakesTheSettingsPanelAsksTheStoreAndOpensTheStartMenu()
    {
        World.Open();
        Assert.NotNull(GameSettingCon.instance);
        // The splash creates the settings panel inactive and logs the store's answer to the
        // purchase query.
        Assert.False(GameSettingCon.instance.gameObject.activeSelf);
        Assert.True(World.Logged("nothing was bought"));
        // The splash moves to startAnimation by 1.9 s and to Start by 2.1 s.
        World.Play("wait 1.9");
        Assert.Equal("startAnimation", Host.ActiveScene);
        World.Play("wait 0.2");
        Assert.Equal("Start", Host.ActiveScene);
    }

    [Fact]
    public void StartMenuRestoresTheScrollPlaysMusicAndATruckButtonChoosesTheCar()
    {
        World.Open("Start");
        var content = GameObject.Find("Canvas").transform.Find("Rect/Content") as RectTransform;
        // The menu restores its scroll to x = 2891.3; choosing the crane after scrolling to 2500
        // saves that position in contentPos.
        Assert.Equal(2891.3f, content.anchoredPosition.x, 2);
        Assert.Equal("bgm_ui", AudioPlayer.Instance.CurrentBgMusic);
        Assert.Equal("Rate Us", World.Find("txt_evalute").GetComponent<Text>().text);
        Assert.Equal("logo_" + LanguageManager.instance.GetLanguageName(), World.Find("sign").GetComponent<Image>().sprite.name);
        content.anchoredPosition = new Vector2(2500, 0);
        World.Play("click crane", "wait 0.1");
        Assert.Equal("crane", GameData.Instance.chooseCar);
        Assert.Equal("choosecar", Host.ActiveScene);
        Assert.Equal(2500, GameData.Instance.contentPos.x, 2);
    }

    [Fact]
    public void DollMachineButtonOpensTheClawMachine()
    {
        World.Open("Start");
        World.Play("click btn_dollmachine", "wait 0.1");
        Assert.Equal("Dollmachine", Host.ActiveScene);
    }

    [Fact]
    public void GoldCounterShowsTheGoldAndIsRefreshedNotDoubled()
    {
        World.Open("Start");
        var canvas = GameObject.Find("Canvas").transform;
        // Calling this twice, before and after adding 3 gold, refreshes the text and leaves
        // exactly one gold child on the canvas.
        UIManager.instance.ShowGoldPage(canvas);
        GameData.Instance.AddGoldNum(3);
        UIManager.instance.ShowGoldPage(canvas);
        Assert.NotNull(GameObject.Find("Canvas/gold/pos"));
        Assert.Equal("3", GameObject.Find("gold").GetComponentInChildren<Text>().text);
        int golds = 0;
        foreach (Transform t in canvas) if (t.name == "gold") golds++;
        Assert.Equal(1, golds);
    }

    static void Visit()
    {
        Host.LoadScene("Start");
        Host.Frame();
    }

    [Fact]
    public void TheFourthDueVisitShowsTheRatingPromptAndAVisitWithinTheDayDoesNot()
    {
        World.Open("Start");
        // The prompt appears on the fourth Start load (the first open plus three visits) and saves
        // EvaluteTime as the current time.
        for (int i = 0; i < 3; i++)
        {
            Assert.Null(GameObject.Find("Canvas/evalute"));
            Visit();
        }
        Assert.NotNull(GameObject.Find("Canvas/evalute"));
        var saved = System.DateTime.Parse(PlayerPrefs.GetString("EvaluteTime"));
        Assert.InRange((System.DateTime.Now - saved).TotalMinutes, -1, 1);
        // Four further visits within the day show no prompt.
        for (int i = 0; i < 4; i++)
        {
            Visit();
            Assert.Null(GameObject.Find("Canvas/evalute"));
        }
        // Even with the time moved back two days, an Evalute flag of 1 keeps the prompt from
        // showing again.
        PlayerPrefs.SetString("EvaluteTime", System.DateTime.Now.AddDays(-2).ToString("yyyy/MM/dd HH:mm:ss"));
        PlayerPrefs.SetInt("Evalute", 1);
        for (int i = 0; i < 4; i++) Visit();
        Assert.Null(GameObject.Find("Canvas/evalute"));
    }

    [Fact]
    public void RateUsMarksTheGameRatedHidesTheLocksAndLeavingTakesTheHandlerOff()
    {
        World.Open("Start");
        Assert.True(World.Find("lock").activeSelf);
        // Clicking rate sets Evalute to 1 and destroys the lock.
        World.Play("click btn_evalute");
        Assert.Equal(1, PlayerPrefs.GetInt("Evalute"));
        Assert.Null(World.Find("lock"));
        PlayerPrefs.SetInt("Evalute", 0);
        // With the flag reset to 0, calling the adapter's rateus leaves it at 0, both while Start
        // is open and after leaving it.
        AnalyAdapter.getInstance().rateus();
        Assert.Equal(0, PlayerPrefs.GetInt("Evalute"));
        Visit();
        Host.LoadScene("startAnimation");
        AnalyAdapter.getInstance().rateus();
        Assert.Equal(0, PlayerPrefs.GetInt("Evalute"));
    }

    [Fact]
    public void ParentsButtonShowsTheKeptSettingsPanelFillingTheCanvas()
    {
        World.Open();
        // Waits past the splash so the Start menu's parents button is there.
        World.Play("wait 2.1");
        World.Play("click btn_parent");
        var panel = GameSettingCon.instance.GetComponent<RectTransform>();
        // Opening moves the panel under Canvas, scaled 1 and stretched to fill it; closing hides
        // it and moves it back under GameManager.
        Assert.Same(GameObject.Find("Canvas").transform, panel.parent);
        Assert.True(panel.gameObject.activeInHierarchy && panel.Find("normal").gameObject.activeSelf);
        Assert.Equal(Vector3.one, panel.localScale);
        Assert.Equal(Vector2.zero, panel.offsetMin);
        Assert.Equal(Vector2.zero, panel.offsetMax);
        World.Play("click btn_close");
        Assert.False(panel.gameObject.activeSelf);
        Assert.Same(GameManager.instance.transform, panel.parent);
    }
}
