/*
 * Exercises the fitting screen reached by clicking a car on Start. It covers the ad requests, the
 * tip on the first three visits, painting by sweeping the spray can across the truck, dragging
 * wheels, lamps and tops from their lists onto the truck, the Next button's slides and final scene
 * load, and Quit. Choose opens Start and picks a car, Paint selects a colour and sweeps the can,
 * and NextStep slides to the following list. The tests call them in that order before touching the
 * lists.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The fitting screen from the Start menu. World points: the truck at (-2.5, 0.8), the dropped can at
/// (9.37, 3.48), the lists along y -3.9 (wheels 1 to 6 from x -5, lamps from -7, tops from 3).</summary>
public class ChooseCarTests
{
    /// <summary>
    /// Looked up on every call, so it finds the chooseUI that exists after a scene reload.
    /// </summary>
    static Transform ChooseUI => GameObject.Find("Canvas").transform.Find("chooseUI");
    /// <summary>
    /// The truck is the first child of main, and the object is named after the chosen car.
    /// </summary>
    static Transform Truck => World.Find("main").transform.GetChild(0);
    /// <summary>
    /// Returns the Resources sprite so tests can compare sprites by reference with Assert.Same.
    /// </summary>
    static Sprite Art(string path) => Resources.Load<Sprite>(path);
    /// <summary>
    /// The cast to RectTransform throws if the object has a plain Transform.
    /// </summary>
    static Vector2 At(Transform t) => ((RectTransform)t).anchoredPosition;

    static void Choose(string car) { World.Open("Start"); World.Play("click " + car, "wait 1.1"); }

    /// <summary>Picks a colour, then drags the can across the truck and off it again.</summary>
    static void Paint(string colour) =>
        World.Play("click " + colour, "wait 0.4", "press 9.37 3.48", "move -1 0.5", "move 6 0.5", "release", "wait 0.5");

    /// <summary>
    /// The 2.1 s wait covers the slide to the next list.
    /// </summary>
    static void NextStep() => World.Play("click btn_next", "wait 2.1");

    [Fact]
    public void OpeningAsksTheAdsPlaysTheVoiceMakesTheTruckAndTipsOnTheFirstThreeVisits()
    {
        World.Open("Start");
        // Cleared after Start opens, so only the requests made by clicking crane are compared: a
        // banner and then the homepage interstitial, in that order.
        ADManager.instance.requests.Clear();
        World.Play("click crane", "wait 1.1");
        Assert.Equal(new[] { "banner", "interstitial homepage" }, ADManager.instance.requests);
        Assert.Equal("crane", Truck.name);
        // On the first step the colour list sits at x -114.
        Assert.Equal(-114, At(ChooseUI.Find("color")).x, 2);
        // Visits 2 to 4 reload choosecar directly. The tip must show on visits 1 to 3, placed on
        // the blue colour, and be absent or inactive on the 4th; the count in chooseCarTip then
        // reads 3.
        for (int visit = 1; visit <= 4; visit++)
        {
            if (visit > 1) { Host.LoadScene("choosecar"); World.Play("wait 1.1"); }
            var tip = World.Find("tip");
            Assert.Equal(visit <= 3, tip != null && tip.activeSelf);
            if (visit <= 3) Assert.True(Vector2.Distance(ChooseUI.Find("color/blue").position, tip.transform.position) < 0.01f);
        }
        Assert.Equal(3, PlayerPrefs.GetInt("chooseCarTip"));
    }

    [Fact]
    public void ColourTintsTheCanAndPaintsTheTruckOnlyAfterTheCanCrossedIt()
    {
        Choose("tower");
        World.Play("click red", "wait 0.4");
        var spray = (RectTransform)World.Find("spray").transform;
        Color red = new Color32(239, 31, 59, 255);
        Assert.True(spray.GetComponent<Image>().color == red);
        Assert.True(spray.Find("particle").GetComponent<Particle2DSystem>().color == red);
        var parts = Truck.Find("color");
        // A drag that only goes right from the can's start stays off the truck. The can returns to
        // (87, -180), part a keeps its gray art and Next stays at x 51.
        World.Play("press 9.37 3.48", "move 6 0.5", "release", "wait 0.5");   // never over the truck
        Assert.True(spray.anchoredPosition == new Vector2(87, -180));
        Assert.Equal("gray_tower_a", parts.Find("a").GetComponent<Image>().sprite.name);
        Assert.Equal(51, At(World.Find("btn_next").transform).x, 2);

        // Moving to x -1 first crosses the truck. Parts a, b and c take the red tower sprites, the
        // shadow keeps its own sprite, and Next moves from x 51 to -100.
        World.Play("press 9.37 3.48", "move -1 0.5", "move 6 0.5", "release", "wait 0.5");
        foreach (var p in new[] { "a", "b", "c" })
            Assert.Same(Art("Image/ChooseCar/tower/red_tower_" + p), parts.Find(p).GetComponent<Image>().sprite);
        Assert.Equal("shadow", parts.Find("shadow").GetComponent<Image>().sprite.name);
        Assert.Equal(-100, At(World.Find("btn_next").transform).x, 2);
    }

    [Fact]
    public void WheelLiftedFromTheListFitsTheTruckOnlyWhenDroppedNearIt()
    {
        Choose("forklift");
        Paint("blue");
        NextStep();
        var scroll = ChooseUI.Find("wheel").GetComponent<ScrollRect>();
        var content = scroll.content;
        var item = (RectTransform)content.Find("3");
        var wheels = Truck.Find("wheel").Cast<Transform>().Select(w => w.GetComponent<Image>()).ToList();

        // Pressing on item 3 and moving up lifts it. The ScrollRect is disabled so the list cannot
        // scroll, and the item leaves content while it is dragged.
        World.Play("press -1 -3.9", "move -1 -2.9");
        Assert.False(scroll.enabled);
        Assert.NotSame(content, item.parent);
        // Dropped far from the truck at (9, -5), the item returns into content at (-100, 0),
        // scrolling resumes and every wheel keeps wheel_0.
        World.Play("move 9 -5", "release");
        Assert.True(scroll.enabled);
        Assert.Same(content, item.parent);
        Assert.True(item.anchoredPosition == new Vector2(-100, 0));
        Assert.All(wheels, w => Assert.Equal("wheel_0", w.sprite.name));

        // Dropped on the truck point (-2.5, 0.8), the item gives every wheel the small wheel_3
        // sprite.
        World.Play("press -1 -3.9", "move -1 -2.9", "move -2.5 0.8", "release");
        Assert.All(wheels, w => Assert.Same(Art("Image/ChooseCar/small/wheel_3"), w.sprite));
        // A sideways drag scrolls the list again and lifts nothing.
        World.Play("press -1 -3.9", "move 0 -3.9", "release");
        // The one-unit sideways move shifts content to x 100, and item 3 stays inside it.
        Assert.Equal(100, content.anchoredPosition.x, 1);
        Assert.Same(content, item.parent);
    }

    [Fact]
    public void LampAndTopDroppedOnTheTruckShowWithTheirAnimationEffectAndSound()
    {
        Choose("bulldozer");
        Paint("green");
        NextStep();
        Transform lamp = Truck.Find("lamp"), tun = Truck.Find("tun");
        var item = (RectTransform)ChooseUI.Find("lamp/lamp_b");
        // lamp_b is pressed at x -5 and dropped off the truck. It returns to (-500, 0) in the lamp
        // list and the truck's lamp stays hidden.
        World.Play("press -5 -3.9", "move 9 -5", "release");
        Assert.False(lamp.gameObject.activeSelf);
        Assert.Same(ChooseUI.Find("lamp"), item.parent);
        Assert.True(item.anchoredPosition == new Vector2(-500, 0));

        // On the truck the lamp shows with the big lamp_b art, and its animator plays the lamp_b
        // state.
        World.Play("press -5 -3.9", "move -2.5 0.8", "release");
        Assert.True(lamp.gameObject.activeSelf);
        Assert.Same(Art("Image/ChooseCar/big/lamp_b"), lamp.GetComponent<Image>().sprite);
        Assert.Equal("lamp_b", lamp.Find("animator").GetComponent<Animator>().CurrentState);

        // The top at x 3 fits tun_a. Its first child's Particle2DSystem plays at 10 left, 10 up
        // and z -10 from the top, and design_4 is played.
        World.Play("press 3 -3.9", "move -2.5 0.8", "release");
        Assert.True(tun.gameObject.activeSelf);
        Assert.Same(Art("Image/ChooseCar/big/tun_a"), tun.GetComponent<Image>().sprite);
        Assert.True(tun.GetChild(0).GetComponent<Particle2DSystem>().isPlaying);
        Assert.True(tun.GetChild(0).position == new Vector3(tun.position.x - 10, tun.position.y + 10, -10));
        Assert.Contains("Sound/design_4", AudioPlayer.Instance.played);

        // A second top from x 7 replaces the first: tun holds a single child, tun_c(Clone), whose
        // ParticleSystem plays while design_6 sounds.
        World.Play("press 7 -3.9", "move -2.5 0.8", "release", "wait 0.1");
        Assert.Equal("tun_c(Clone)", tun.Cast<Transform>().Single().name);
        Assert.True(tun.GetChild(0).GetComponent<ParticleSystem>().isPlaying);
        Assert.True(AudioPlayer.Instance.IsPlaying("design_6"));
    }

    [Fact]
    public void NextSlidesToTheNextStepAndTheLastStepStoresTheTruckAndLoadsItsScene()
    {
        Choose("bulldozer");
        Paint("yellow");
        // Cleared after painting, so only the request made by the first Next is compared.
        ADManager.instance.requests.Clear();
        NextStep();
        Assert.Equal(new[] { "interstitial categorypage" }, ADManager.instance.requests);
        // After Next the colour list moves to x -2200 and the lamp list to 0. The tip sits over
        // bg, level within 0.01 and between 0.5 and 2.5 units above it.
        Assert.Equal(-2200, At(ChooseUI.Find("color")).x, 2);
        Assert.Equal(0, At(ChooseUI.Find("lamp")).x, 2);
        var tip = World.Find("tip").transform.position - ChooseUI.Find("bg").position;
        Assert.True(System.Math.Abs(tip.x) < 0.01f && tip.y >= 0.5f && tip.y <= 2.5f);

        // The lamp at x -3 is lamp_c. Next on the last step stores the fit; the test accepts
        // either DriveScene active or the logged load failure. No top or wheel was chosen, so tun
        // is empty and wheelNumber is "0".
        World.Play("press -3 -3.9", "move -2.5 0.8", "release", "click btn_next", "wait 0.1");
        Assert.True(Host.ActiveScene == "DriveScene" || World.Logged("Scene 'DriveScene' couldn't be loaded"));
        var info = GameData.Instance.curTruckInfo;
        Assert.Equal(("yellow", "lamp_c", "", "0"), (info.bodyColor, info.lamp, info.tun, info.wheelNumber));

        // For tower the Next right after painting already loads TowerScene, and the colour name
        // keeps its case, "Violet".
        Choose("tower");
        Paint("Violet");
        World.Play("click btn_next", "wait 0.1");
        Assert.Equal("TowerScene", Host.ActiveScene);
        Assert.Equal("Violet", GameData.Instance.curTruckInfo.bodyColor);
    }

    [Fact]
    public void QuitGoesBackToStartAndStopsTheVoiceAndTheDesignSounds()
    {
        World.Open("Start");
        World.Play("click crane", "wait 0.1");
        // The voice is the AudioSource whose clip is named after the car; Single throws if none or
        // several match.
        var voice = AudioPlayer.Instance.GetComponents<AudioSource>().Single(s => s.clip.name == "crane");
        Assert.True(voice.isPlaying);
        World.Play("click btn_quit", "wait 0.1");
        Assert.False(voice.isPlaying);

        World.Play("click bulldozer", "wait 1.1");
        Paint("red");
        NextStep();
        // The top at x 7 starts design_6; Quit must return to Start and stop that sound.
        World.Play("press 7 -3.9", "move -2.5 0.8", "release");
        Assert.True(AudioPlayer.Instance.IsPlaying("design_6"));
        World.Play("click btn_quit", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
        Assert.False(AudioPlayer.Instance.IsPlaying("design_6"));
    }
}
