/*
 * Plays the claw machine opened from Start: paying six gold coin by coin, the lever moving the
 * arm, the drop button grabbing toys, the tip, and the basket leading to PutToy. Open adds gold
 * and sets how often the tip was seen before clicking through, then returns the scene's
 * Dollmachine so tests can reach its button, pole, hole and arm. Pay clicks all six coins and
 * waits for the pay panel to close. Right and Left press just beside the lever's point from Scenes
 * to tilt it either way.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DollmachineTests
{
    /// <summary>
    /// Clicks coin1 to coin6, then waits 0.7 s, which covers the 0.4 s for the last coin to reach
    /// the hole plus the 0.3 s for the panel to close in the coin test.
    /// </summary>
    static readonly string[] Pay = Enumerable.Range(1, 6).Select(i => "click coin" + i).Append("wait 0.7").ToArray();
    /// <summary>
    /// Presses 0.3 units right or left of the lever's point; Right tilts the pole to 330 degrees
    /// and Left to 30.
    /// </summary>
    static readonly string Right = $"press {Scenes.PoleAt.x + 0.3f} {Scenes.PoleAt.y}", Left = $"press {Scenes.PoleAt.x - 0.3f} {Scenes.PoleAt.y}";

    /// <summary>Opens the claw machine from the Start menu with this gold, the tip already seen thrice
    /// unless asked for.</summary>
    static Dollmachine Open(int gold, int tipsSeen = 3)
    {
        World.Open("Start");
        // AddGoldNum adds to whatever gold GameData already holds.
        GameData.Instance.AddGoldNum(gold);
        // The default of 3 keeps the tip away; pass fewer to see it.
        PlayerPrefs.SetInt("dollTip", tipsSeen);
        World.Play("click btn_dollmachine", "wait 0.1");
        return Object.FindObjectOfType<Dollmachine>();
    }

    /// <summary>
    /// Played checks for any play of Sound/&lt;name&gt;, and Count tallies the plays so a second
    /// fail can be told from the first.
    /// </summary>
    static bool Played(string sound) => AudioPlayer.Instance.played.Contains("Sound/" + sound);
    static int Count(string sound) => AudioPlayer.Instance.played.Count(p => p == "Sound/" + sound);

    [Fact]
    public void OpeningShowsGoldAndMusicAndThePayPanelOnlyWithSixGoldAndRefillsAnEmptyMachine()
    {
        // With 5 gold, below the 6 a round costs, no pay panel opens, the button shows button_3
        // and its collider is off.
        var dm = Open(5);
        Assert.Equal("5", World.Find("gold").GetComponentInChildren<Text>().text);
        Assert.Equal("bgm_game4", AudioPlayer.Instance.CurrentBgMusic);
        Assert.Null(World.Find("pay(Clone)"));
        Assert.Equal("button_3", dm.button.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(dm.button.GetComponent<BoxCollider2D>().enabled);

        // With 12 gold the panel opens; the button shows button_1 but stays off until all six
        // coins are paid.
        dm = Open(12);
        Assert.NotNull(World.Find("pay(Clone)"));
        Assert.Equal("button_1", dm.button.GetComponent<SpriteRenderer>().sprite.name);
        Assert.False(dm.button.GetComponent<BoxCollider2D>().enabled);
        // With no toys left after a round and gold still 6, the scene loads again, full.
        foreach (Transform toy in dm.transform.Find("Box/Toys")) Object.DestroyImmediate(toy.gameObject);
        // After the round 6 gold remains. A new Dollmachine instance is loaded, with
        // Scenes.MachineToys.Length toys in the box.
        World.Play(Pay);
        World.Play("click button", "wait 3.5");
        var again = Object.FindObjectOfType<Dollmachine>();
        Assert.NotSame(dm, again);
        Assert.Equal(Scenes.MachineToys.Length, again.transform.Find("Box/Toys").childCount);
    }

    [Fact]
    public void TipShowsOnTheFirstThreeOpeningsAndItsQuitButtonHidesIt()
    {
        World.Open("Start");
        PlayerPrefs.SetInt("Evalute", 1);   // no rating prompt over the Start menu on its fourth load
        // On the first three openings the tip is found, and its quit clears it; on the 4th it is
        // absent.
        for (int i = 0; i < 4; i++)
        {
            World.Play("click btn_dollmachine", "wait 0.1");
            Assert.Equal(i < 3, World.Find("dollmachineTip") != null);
            if (i < 3) World.Play("click btn_quit");
            Assert.Null(World.Find("dollmachineTip"));
            World.Play("click btn_back", "wait 0.1");
        }
    }

    [Fact]
    public void EachCoinCostsOneGoldAndTheLastOpensTheLeverAndTheDropButtonWithAMoveTip()
    {
        var dm = Open(6);
        // The lever stays inert before each coin, and each coin takes one gold, from 6 down to 0.
        for (int i = 1; i <= 6; i++)
        {
            Assert.False(dm.pole.GetComponent<BoxCollider2D>().enabled);
            World.Play("click coin" + i);
            Assert.Equal(6 - i, GameData.Instance.GetGoldNum());
        }
        // 0.4 s after the last coin it is within 0.5 of the hole. 0.3 s later the panel is gone
        // and both the lever and the button accept input.
        World.Play("wait 0.4");
        Assert.True(Vector2.Distance(dm.hole.position, World.Find("coin6").transform.position) < 0.5f);
        World.Play("wait 0.3");
        Assert.Null(World.Find("pay(Clone)"));
        Assert.True(dm.pole.GetComponent<BoxCollider2D>().enabled);
        Assert.True(dm.button.GetComponent<BoxCollider2D>().enabled);
        // The move tip sits within 1.1 of one unit above the pole, and TipClipPole records one
        // showing.
        Assert.True(Vector2.Distance(dm.pole.position + Vector3.up, World.Find("tip").transform.position) < 1.1f);
        Assert.Equal(1, PlayerPrefs.GetInt("TipClipPole"));
    }

    [Fact]
    public void HoldingTheLeverTiltsItAndSlidesTheArmLettingGoStopsIt()
    {
        var dm = Open(6);
        World.Play(Pay);
        // Holding right tilts the pole to 330 degrees and moves the arm right of x -2.5. Releasing
        // returns the pole to 0 and leaves the arm where it stopped.
        World.Play(Right, "wait 0.5");
        Assert.Equal(330, dm.pole.eulerAngles.z, 1);
        float x = dm.arm.localPosition.x;
        Assert.True(x > -2.5f);
        World.Play("release", "wait 0.5");
        Assert.Equal(0, dm.pole.eulerAngles.z, 1);
        Assert.Equal(x, dm.arm.localPosition.x, 2);
        // Holding left tilts to 30 degrees and moves the arm at least 0.5 left of that stop.
        World.Play(Left, "wait 0.5");
        Assert.Equal(30, dm.pole.eulerAngles.z, 1);
        Assert.True(dm.arm.localPosition.x < x - 0.5f);
    }

    [Fact]
    public void ClosingOnOneToyCarriesItToTheChuteShowsItAndSavesItWhileTheScreenIsLocked()
    {
        var dm = Open(12);
        World.Play(Pay);
        // Half a second of right lever puts the arm over the bear; 1.2 s after the drop the bear
        // hangs under the arm.
        World.Play(Right, "wait 0.5", "release", "click button", "wait 1.2");
        var bear = dm.arm.Find("bear");
        Assert.NotNull(bear);
        // Back is ignored while the screen is locked. 3 s later the scene is still Dollmachine,
        // the held bear is destroyed and toyShow shows big_bear.
        World.Play("click btn_back", "wait 3");
        Assert.Equal("Dollmachine", Host.ActiveScene);
        Assert.True(bear == null);
        Assert.Equal("big_bear", World.Find("toyShow(Clone)").transform.Find("icon").GetComponent<SpriteRenderer>().sprite.name);
        // 3 s more saves the bear as the only entry in AllToys, with success and doll_fly played.
        // 3 toys remain and the pay panel returns for the 6 gold left.
        World.Play("wait 3");
        Assert.Equal(new[] { "bear" }, PlayerPrefsX.GetStringArray("AllToys"));
        Assert.True(Played("success") && Played("doll_fly"));
        Assert.Equal(3, dm.transform.Find("Box/Toys").childCount);
        Assert.NotNull(World.Find("pay(Clone)"));
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
    }

    [Fact]
    public void ReachingTheFloorOrClosingOnTwoToysDropsTheEmptyDummy()
    {
        var dm = Open(12);
        World.Play(Pay);
        // A drop without moving grabs nothing. The arm carries toy0(Clone), fail plays once, and
        // LockScreen stays for about 2.5 s.
        World.Play("click button", "wait 1");
        Assert.NotNull(dm.arm.Find("toy0(Clone)"));
        Assert.Equal(1, Count("fail"));
        Assert.NotNull(World.Find("LockScreen"));
        World.Play("wait 2.5");
        Assert.Null(World.Find("LockScreen"));
        Assert.NotNull(World.Find("pay(Clone)"));

        World.Play(Pay);
        // 0.65 s of right lever ends over two toys. Fail plays a second time, every toy stays in
        // the box and nothing is saved.
        World.Play(Right, "wait 0.65", "release", "click button", "wait 3.5");
        Assert.Equal(2, Count("fail"));
        Assert.Equal(Scenes.MachineToys.Length, dm.transform.Find("Box/Toys").childCount);
        Assert.Empty(PlayerPrefsX.GetStringArray("AllToys"));
        Assert.Null(World.Find("LockScreen"));
    }

    [Fact]
    public void BasketOpensTheShelvesAndBackTheStartMenu()
    {
        Open(0);
        // Basket opens PutToy, and Back from there returns to Dollmachine, not to Start.
        World.Play("click btn_basket", "wait 0.1");
        Assert.Equal("PutToy", Host.ActiveScene);
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Dollmachine", Host.ActiveScene);
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
    }
}
