/*
 * Runs the four wash steps in CleanCar and the brush finish, checking tool unlocking, dirt, foam
 * and drop counts, ads, gold and the return to Start. Arrive writes the car and a fixed fit into
 * GameData, loads CleanCar and replays scripted steps. The step arrays are played whole or sliced
 * with Take and Skip, so a test can stop inside a step. Each step unlocks the next tool only after
 * it passes, so tests replay Water, Foam, Spray and Rag in that order before checking a later
 * step.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The wash. A dragged tool sits 0.2 left of and above the pointer, nozzle and jet 1.2 left and 0.5
/// above; a tool taken out waits at (0, 0). Spot rows at y 0 and -1.4: foam at x ±2, ±3.6, drops ±2.8.</summary>
public class CleanCarTests
{
    // Each step begins with a release that fails and leaves the tool to be taken again.
    static readonly string[] Water = { "click water", "press 0 0", "move -2 -0.7", "release", "press 0 0", "move 4.5 -0.7", "move -3.5 -0.7", "release" };
    /// <summary>
    /// The tool sits 0.2 above the pointer, so sweeps at y -0.2 and -1.6 put the foam on the spot
    /// rows at 0 and -1.4.
    /// </summary>
    static readonly string[] Foam = { "click bubble", "press 0 0", "move 4 -0.2", "release", "press 0 0", "move -4 -0.2", "move -4 -1.6", "move 4 -1.6", "release" };
    /// <summary>
    /// The nozzle sits 0.5 above the pointer, so y -0.5 and -1.9 aim at the rows at 0 and -1.4. The
    /// second press at (0.13, 0.6) picks the can up where the failed release left it, anchored at
    /// (13, 60).
    /// </summary>
    static readonly string[] Spray = { "click spray", "press 0 0", "move 5 -0.5", "move -3 -0.5", "release", "press 0.13 0.6", "move 0.13 -1.9", "move 5 -1.9", "move -3 -1.9", "release" };
    /// <summary>
    /// Like foam, the rag sweeps at y -0.2 and then -1.6, one row per drag.
    /// </summary>
    static readonly string[] Rag = { "click rag", "press 0 0", "move 3.2 -0.2", "move -3 -0.2", "release", "press 0 0", "move -3 -1.6", "move 3.2 -1.6", "release" };

    /// <summary>
    /// The washed car is the first child of Canvas/main.
    /// </summary>
    static Transform Car => GameObject.Find("Canvas/main").transform.GetChild(0);
    static UI_cleancar Wash => GameObject.Find("Canvas").GetComponent<UI_cleancar>();
    static Transform Tool(string name) => World.Find(name).transform;
    static Vector2 At(string tool) => ((RectTransform)Tool(tool)).anchoredPosition;
    static bool Open(string name) => Tool(name).GetComponent<Button>().enabled && !Tool(name).Find("mask").gameObject.activeSelf;
    static float Alpha(Transform t) => t.GetComponent<Image>().color.a;

    /// <summary>A road has ended with this car, fitted: CleanCar opens and the steps are played.</summary>
    static void Arrive(string car, params string[][] steps)
    {
        World.Open("Start");
        GameData.Instance.chooseCar = car;
        // The fit is fixed to blue, wheel 2, lamp_b and tun_a so the opening test can check each
        // part.
        GameData.Instance.curTruckInfo = new TruckInfo { bodyColor = "blue", wheelNumber = "2", lamp = "lamp_b", tun = "tun_a" };
        Host.LoadScene("CleanCar");
        Host.Frame();
        // Each array is one Play call, so its commands run in order.
        foreach (var s in steps) World.Play(s);
    }

    [Fact]
    public void OpeningMakesTheFittedTruckPlaysTheWashMusicAndTipsTheHoseOnThreeVisits()
    {
        Arrive("crane");
        Assert.Equal("crane", Car.name);
        Assert.Equal("blue_crane_a", Car.Find("color/a").GetComponent<Image>().sprite.name);
        Assert.All(Car.Find("wheel").GetComponentsInChildren<Image>(), w => Assert.Equal("wheel_2", w.sprite.name));
        Assert.True(Car.Find("lamp").gameObject.activeSelf);
        Assert.Equal("lamp_b", Car.Find("lamp/animator").GetComponent<Animator>().CurrentState);
        Assert.Equal("tun_a", Car.Find("tun").GetComponent<Image>().sprite.name);
        Assert.Equal("bgm_wash", AudioPlayer.Instance.CurrentBgMusic);
        Assert.Equal("0", GameObject.Find("Canvas/gold").GetComponentInChildren<Text>().text);
        // The hose tip must exist on visits 1 to 3, at the water tool's position, and be gone on
        // the 4th; each pass reloads CleanCar.
        for (int visit = 1; visit <= 4; visit++)
        {
            var tip = GameObject.Find("Tipmanager/tip");
            Assert.Equal(visit <= 3, tip != null);
            if (tip != null) Assert.Equal(Tool("water").position, tip.transform.position);
            Host.LoadScene("CleanCar");
            Host.Frame();
        }
    }

    [Fact]
    public void WaterClearsTheDirtUnderTheNozzleAndPassesOnlyAfterEnoughBrushing()
    {
        // Take(4) ends on the failing release. The dirt layer still holds between 1 and 600000
        // alpha pixels, the hose waits at (0, 0) with its collider on, and foam stays locked.
        Arrive("dumper", Water.Take(4).ToArray());
        var water = Car.Find("water");
        var draw = water.GetComponent<DrawTexalpha>();
        Assert.InRange(draw.GetAlphaPixelNum(), 1, 600000);
        Assert.Equal(Vector2.zero, At("water"));
        Assert.True(Tool("water").GetComponent<BoxCollider2D>().enabled);
        Assert.False(Open("bubble"));

        // The hose is retaken and dragged to x 4.5, y -0.7. The nozzle, 1.2 left and 0.5 above the
        // pointer, is then at (3.3, -0.2), over mud spot 1.
        World.Play(Water.Skip(4).Take(2).ToArray());
        var spot = water.Find("mud").GetChild(1);   // (3, 0), under the blow
        Assert.Equal(1f, Alpha(spot));
        Assert.True(spot.GetComponent<Animator>().enabled);
        // The sweep to x -3.5 keeps the nozzle at y -0.2, so only that band of the texture
        // changes.
        World.Play(Water[6]);
        var tex = water.GetComponent<Image>().sprite.texture;
        Assert.Equal(new Color32(90, 160, 230, 255), (Color32)tex.GetPixel(250, 115));   // (0, -0.2), brushed
        Assert.Equal(new Color32(120, 90, 50, 255), (Color32)tex.GetPixel(250, 35));     // (0, -1.8), not
        // After the last release and 0.6 s the step passes: dumper_s shows, the hose returns to
        // chooseUI at (-407, 85) with its right mark opaque, the mud hides and foam unlocks.
        World.Play(Water[7], "wait 0.6");
        Assert.True(draw.GameSucceed());
        Assert.Equal("dumper_s", water.GetComponent<Image>().sprite.name);
        Assert.Equal("chooseUI", Tool("water").parent.name);
        Assert.Equal(new Vector2(-407, 85), At("water"));
        Assert.Equal(1, Alpha(Tool("water").Find("right")), 2);
        Assert.False(water.Find("mud").gameObject.activeSelf);
        Assert.True(Open("bubble"));
    }

    [Fact]
    public void AFastDragOfTheHoseBrushesAllTheWayToTheNozzle()
    {
        Arrive("dumper", new[] { "click water", "press 0 0", "move 4.5 -0.7" });
        // The pointer jumps in a single frame. The brushed pixel at texture x 100 shows that the
        // whole path to the nozzle is filled, not only the two endpoints.
        Host.Pointer(new Vector2(-2, -0.7f), true);   // 6.5 units in one frame
        Host.Frame();
        var tex = Car.Find("water").GetComponent<Image>().sprite.texture;
        Assert.Equal(new Color32(90, 160, 230, 255), (Color32)tex.GetPixel(100, 115));   // (-3, -0.2), by the nozzle
    }

    [Fact]
    public void FoamShowsEachSpotOnceAndPassesWithMoreThanTheSpotCountLessFive()
    {
        // Take(4) ends on the failing release, after the first drag to x 4 has shown 2 spots.
        Arrive("dumper", Water, Foam.Take(4).ToArray());
        Assert.Equal(2, Wash.bubbleNum);
        Assert.Equal(Vector2.zero, At("bubble"));
        // The full sweep brings bubbleNum to 8 with every bubbleC opaque. The foam tool parks at
        // (-203, 49), the water layer hides and spray unlocks.
        World.Play(Foam.Skip(4).Append("wait 0.5").ToArray());
        Assert.Equal(8, Wash.bubbleNum);
        Assert.All(Car.Find("mud").GetComponentsInChildren<bubbleC>(), b => Assert.Equal(1f, Alpha(b.transform)));
        Assert.Equal(new Vector2(-203, 49), At("bubble"));
        Assert.False(Car.Find("water").gameObject.activeSelf);
        Assert.True(Open("spray"));
    }

    [Fact]
    public void SprayWashesTheFoamOffWetsTheDropsAndPassesWithNoneLeft()
    {
        Arrive("dumper", Water, Foam, Spray.Take(3).ToArray());
        // Taking the spray makes the detailpage interstitial the latest request.
        Assert.Equal("interstitial detailpage", ADManager.instance.requests.Last());
        // After the top-row sweep, bubbleNum falls from 8 to 4, waterNum rises to 2 and the mud
        // fades to alpha 0.
        World.Play(Spray[3], "wait 0.6");
        Assert.Equal(4, Wash.bubbleNum);
        Assert.Equal(2, Wash.waterNum);
        Assert.Equal(0f, Alpha(Car.Find("mud")));
        World.Play(Spray[4]);
        Assert.Equal(new Vector2(13, 60), At("spray"));
        // The second row clears the rest, leaving 0 foam and 4 drops; the spray returns to
        // chooseUI, the mud hides and the rag unlocks.
        World.Play(Spray.Skip(5).ToArray());
        Assert.Equal(0, Wash.bubbleNum);
        Assert.Equal(4, Wash.waterNum);
        Assert.Equal("chooseUI", Tool("spray").parent.name);
        Assert.False(Car.Find("mud").gameObject.activeSelf);
        Assert.True(Open("rag"));
    }

    [Fact]
    public void RagDriesEachWetDropAndPassesWithNoneWet()
    {
        // The first row sweep dries 2 of the 4 drops, then the release fails and the rag waits at
        // (0, 0).
        Arrive("dumper", Water, Foam, Spray, Rag.Take(5).ToArray());
        Assert.Equal(2, Wash.waterNum);
        Assert.Equal(Vector2.zero, At("rag"));
        // The second row dries the rest. No littlewaterCollider remains, the rag parks at (214,
        // 71.7) and the brush unlocks.
        World.Play(Rag.Skip(5).Append("wait 0.6").ToArray());
        Assert.Equal(0, Wash.waterNum);
        Assert.Empty(Car.GetComponentsInChildren<littlewaterCollider>());
        Assert.Equal(new Vector2(214, 71.7f), At("rag"));
        Assert.True(Open("brush"));
    }

    [Fact]
    public void TwoBrushStrokesFinishTheWashWithAGoldAndTheLevelUpThenStart()
    {
        Arrive("dumper", Water, Foam, Spray, Rag);
        // The request count is taken first, so only requests made during the brush finish are
        // compared.
        var ads = ADManager.instance.requests;
        int asked = ads.Count;
        World.Play("click brush", "wait 1");
        var brush = (RectTransform)GameObject.Find("Canvas/brush").transform;
        // The brush slides in to x 163. Two left-and-right strokes across the car give brushNum 2.
        Assert.Equal(163, brush.anchoredPosition.x, 1);
        World.Play("press 1.63 0", "move -2.7 0", "move 1.6 0", "move -2.7 0", "release");
        Assert.Equal(2, Car.Find("mask").GetComponent<maskCollider>().brushNum);
        // 1.6 s later the brush is back at -477 with its right mark opaque, one gold is awarded
        // and coinPage shows. After 4 s more, coinPage is gone, levelUp shows and the gold text
        // reads 1.
        World.Play("wait 1.6");
        Assert.Equal(-477, brush.anchoredPosition.x, 1);
        Assert.Equal(1, Alpha(GameObject.Find("Canvas/chooseUI/brush/right").transform), 2);
        Assert.Equal(1, GameData.Instance.GetGoldNum());
        Assert.NotNull(GameObject.Find("Canvas/coinPage"));
        World.Play("wait 4");
        Assert.Null(GameObject.Find("Canvas/coinPage"));
        Assert.NotNull(GameObject.Find("Canvas/levelUp"));
        Assert.Equal("1", GameObject.Find("Canvas/gold").GetComponentInChildren<Text>().text);
        // 6 s more returns to Start. The first three requests since the count are, in order,
        // detailpage, native levelup and hide native.
        World.Play("wait 6");
        Assert.Equal("Start", Host.ActiveScene);
        Assert.Equal(new[] { "interstitial detailpage", "native levelup", "hide native" }, ads.Skip(asked).Take(3));
    }

    [Fact]
    public void QuitGoesBackToStart()
    {
        Arrive("tower");
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
    }
}
