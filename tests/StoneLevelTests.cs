/*
 * Plays each construction truck's level in DriveScene and follows its scenario step by step. Open
 * chooses the car, loads DriveScene, waits 0.6 s, takes the TruckScenarios whose type name ends in
 * "Scenarios", moves the truck 10 units before part "1" and holds the pointer. Step reads the
 * private step field and Field reads public Transform fields through reflection, so both look them
 * up by name each time they are called. Stop waits for a step and asserts that the truck has
 * stopped, Go presses again to drive on, and End waits until the truck is past the last part and
 * the gold has reached its total.
 */
using System;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>The stone and pit levels, each played from just before its first part, the pointer held to drive,
/// to past its last part: each stop in order (the scenario's step, the truck stopped), each tap's work, the gold.</summary>
public class StoneLevelTests
{
    static Transform truck, parts;
    static TruckScenarios level;
    static float Speed => truck.GetComponent<Rigidbody2D>().velocity.x;
    /// <summary>
    /// The field holds an enum, so ToString gives its member name, such as "eBeforeStone1".
    /// </summary>
    static string Step => level.GetType().GetField("step", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(level).ToString();
    static int Gold => GameData.Instance.GetGoldNum();
    static Transform Field(string name) => (Transform)level.GetType().GetField(name).GetValue(level);
    static string Clip => truck.Find("Armature").GetComponent<Animator>().CurrentState;
    static bool Shown(Transform t) => t.GetComponent<SpriteRenderer>().enabled;

    /// <summary>DriveScene with this truck, put 10 units before the level's first part, the pointer held.</summary>
    static void Open(string car)
    {
        World.Open("Start");
        GameData.Instance.chooseCar = car;
        GameData.Instance.curTruckInfo = new TruckInfo { tun = "", lamp = "", bodyColor = "blue", wheelNumber = "", wheelStyle = "" };
        Host.LoadScene("DriveScene");
        World.Play("wait 0.6");
        truck = GameObject.FindWithTag("Truck").transform;
        // Array.Find returns the first matching scenario, or null if none matches.
        level = Array.Find(UnityEngine.Object.FindObjectsOfType<TruckScenarios>(), s => s.GetType().Name.EndsWith("Scenarios"));
        parts = World.Find("playPartRoot").transform;
        truck.position = new Vector3(parts.Find("1").position.x - 10, truck.position.y, 0);
        Hold();
    }

    static void Hold() => World.Play(FormattableString.Invariant($"press {Camera.main.transform.position.x} 3"));
    /// <summary>
    /// Tap lets go of the held pointer first, so the truck does not drive during the tap.
    /// </summary>
    static void Tap() => World.Play("release", FormattableString.Invariant($"tap {Camera.main.transform.position.x} 3"));
    /// <summary>
    /// Has a higher cap than DriveTests' Until, 1500 frames, to cover stretches of whole levels.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 1500 && !done(); i++) Host.Frame(); Assert.True(done()); }
    /// <summary>Drives until the truck stops with the scenario at this step.</summary>
    static void Stop(string step) { Until(() => Step == step); Assert.Equal(0, Speed); }
    /// <summary>A press that drives on, held.</summary>
    static void Go() { World.Play("release"); Hold(); World.Play("wait 0.1"); Assert.True(Speed > 0); }
    static void End(int gold)
    {
        // Uses part "3" where the level has one, otherwise part "2"; with that part at x = 80, it
        // waits until the truck is past x = 90.
        var last = parts.Find("3") ?? parts.Find("2");
        Until(() => truck.position.x > last.position.x + 10);
        Until(() => Gold == gold);
    }

    [Fact]
    public void BulldozerPushesTheStonesIntoThePitAndOntoTheHelicopter()
    {
        Open("bulldozer");
        Stop("eBeforeStone1");
        Go();
        Until(() => Step == "eGetStone1");
        Transform stone1 = Field("stone1"), stone2 = Field("stone2"), pit = Field("pit1"), aircraft = Field("aircraft");
        // Picking up a stone reparents it to the bulldozer's gray_bulldozer_31 object.
        Assert.Equal("gray_bulldozer_31", stone1.parent.name);
        Stop("eBeforePit1");
        Until(() => Step == "eNone");
        World.Play("wait 0.1");
        // At the pit, the stone is reparented to the pit, the pit sprite's alpha goes to 0 and the
        // truck drives on by itself.
        Assert.Equal((pit, true, 0f), (stone1.parent, Speed > 0, pit.GetComponent<SpriteRenderer>().color.a));
        Until(() => Gold == 1);
        Stop("eBeforeStone2");
        Go();
        Until(() => stone2.parent.name == "gray_bulldozer_31");
        Stop("eBeforeAirCraft");
        World.Play("wait 1");
        Assert.Equal((aircraft, true), (stone2.parent, Speed > 0));
        End(2);
        Assert.True(aircraft.localPosition.y > 3);
    }

    [Fact]
    public void ConcreteTakesWaterAndCementThenFillsTwoHouses()
    {
        Open("concrete");
        // The truck slows to 2 before reaching the water stop.
        Until(() => Speed == 2);
        Stop("eBeforeWater");
        Assert.True(Field("water").Find("DropWater").GetComponent<Particle2DSystem>().isPlaying);
        // One tap at the water leaves the step unchanged and the truck stopped.
        Tap();
        Assert.Equal(("eBeforeWater", 0f), (Step, Speed));
        World.Play("wait 1");
        Go();
        Stop("eBeforeCement");
        Assert.True(Field("cement").Find("AxeBurstClay").GetComponent<Particle2DSystem>().isPlaying);
        World.Play("wait 1");
        Go();
        // Pairs each house with its fill time; for house 2 the sprite is still shown after 3.62 s
        // and gone 0.2 s later.
        foreach (var (n, fill) in new[] { (2, 3.82f), (3, 4.42f) })
        {
            var house = Field("house" + n);
            Stop("eBeforeHouse" + n);
            Assert.True(house.parent.Find("j").gameObject.activeSelf);
            // Two taps start the filling, with the truck stopped and the matching numbered child's
            // smoke shown.
            Tap();
            Tap();
            Assert.Equal(("eFillingHouse" + n, 0f, true), (Step, Speed, house.Find(n - 1 + "/SmokeSmall").gameObject.activeSelf));
            World.Play(FormattableString.Invariant($"wait {fill - 0.2f}"));
            Assert.True(Shown(house));
            World.Play("wait 0.2");
            Assert.Equal(("eFillHouse" + n, false, false), (Step, Shown(house), house.parent.Find("j").gameObject.activeSelf));
            Go();
        }
        End(2);
    }

    [Fact]
    public void DrillerDrillsEachStoneForAGem()
    {
        Open("driller");
        Until(() => Speed == 2);
        foreach (var n in new[] { 1, 2 })
        {
            Stop("eBeforeStone" + n);
            Tap();
            Assert.Equal(("eSmashingStone" + n, "z"), (Step, Clip));
            Until(() => Step == "eSmashStone" + n);
            var stone = Field("stone" + n);
            // After drilling, the clip is back to None, stone 1 shows stone_2 and stone 2 shows
            // stone_1, and the gem is visible.
            Assert.Equal(("None", n == 1 ? "stone_2" : "stone_1", true), (Clip, stone.GetComponent<SpriteRenderer>().sprite.name, Shown(stone.Find("baoshi"))));
            World.Play("wait 0.6");
            // 0.6 s later the gem sits at the camera's x.
            Assert.Equal(Camera.main.transform.position.x, stone.Find("baoshi").position.x, 2);
            Go();
        }
        End(2);
    }

    [Fact]
    public void DrillerTapWhileDrillingDoesNothing()
    {
        Open("driller");
        Stop("eBeforeStone1");
        Tap();
        World.Play("wait 0.6");
        Tap();
        // A second tap during drilling does not restart the z clip: the clip is already past 40%
        // of its length.
        var state = truck.Find("Armature").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        Assert.Equal(("eSmashingStone1", 0f, "z", true), (Step, Speed, Clip, state.normalizedTime > 0.4f));
        Until(() => Step == "eSmashStone1");
        Go();
    }

    [Fact]
    public void DumperLoadsFourStonesAtTheBeltAndDumpsThemInThePit()
    {
        Open("dumper");
        Stop("eBeforeBelt1");
        var load = truck.Find("Armature/slots/stone");
        Assert.False(load.gameObject.activeSelf);
        Tap();
        // A tap at the belt starts its animator; after 3 s the load slot is shown, but its inner
        // stone only appears once the step reaches eGetStone1.
        Assert.True(Field("belt1").GetComponent<Animator>().enabled);
        World.Play("wait 3");
        Assert.Equal(("eNone", true, false), (Step, load.gameObject.activeSelf, load.Find("stone").gameObject.activeSelf));
        Until(() => Step == "eGetStone1");
        World.Play("wait 0.1");
        Assert.True(load.Find("stone").gameObject.activeSelf);
        Go();
        Stop("eBeforePit2");
        Tap();
        Assert.Equal(("eFillingPit2", "d"), (Step, Clip));
        var pit = Field("pit2");
        World.Play("wait 1.6");
        // After 1.6 s of dumping, the pit shows stone_4 and the truck's load is hidden; once the
        // step reaches eFillPit2 the pit object is inactive.
        Assert.Equal((true, false), (Shown(pit.Find("stone_4")), load.gameObject.activeSelf));
        World.Play("wait 2");
        Assert.Equal(("eFillPit2", false), (Step, pit.gameObject.activeSelf));
        Go();
        End(1);
    }

    [Fact]
    public void ExcavatorDigsAChestThenAChestWithACoin()
    {
        Open("excavator");
        foreach (var n in new[] { 1, 2 })
        {
            Stop("eBeforeStone" + n);
            Tap();
            Assert.Equal(("eSmashingStone" + n, "w"), (Step, Clip));
            World.Play("wait 1.6");
            var chest = Field("stone" + n).parent.Find("chest_1");
            Assert.Equal((false, true), (Shown(Field("stone" + n)), chest.gameObject.activeSelf));
            // Digging hides the stone and shows a chest at the camera's x; the second chest turns
            // into chest_2 with gold.
            Assert.Equal(Camera.main.transform.position.x, chest.position.x, 2);
            if (n == 2)
            {
                World.Play("wait 0.5");
                Assert.Equal(("chest_2", true), (chest.GetComponent<SpriteRenderer>().sprite.name, chest.parent.Find("gold_1").gameObject.activeSelf));
            }
            Until(() => Step == "eSmashStone" + n);
            // Gold is n - 1 because only the second chest pays out, and each chest has been shrunk
            // to scale 0 by the time its step ends.
            Assert.Equal((n - 1, 0f), (Gold, chest.localScale.x));
            Go();
        }
        End(1);
    }

    [Fact]
    public void WreckingBreaksEachStoneWithThreeSwings()
    {
        Open("wrecking");
        foreach (var n in new[] { 1, 2 })
        {
            Stop("eBeforeStone" + n);
            // The stone breaks only on the third tap, with taps 1 s apart, and each stone adds one
            // gold.
            for (int swing = 0; swing < 3; swing++) { Tap(); World.Play("wait 1"); }
            Assert.Equal(("eSmashStone" + n, false, true), (Step, Shown(Field("stone" + n)), Field("burst" + n).GetComponent<Particle2DSystem>().isPlaying));
            Until(() => Gold == n);
            Go();
        }
        End(2);
    }

    [Fact]
    public void WreckingStoneStandsAfterTwoSwings()
    {
        Open("wrecking");
        Stop("eBeforeStone1");
        Tap();
        World.Play("wait 1");
        Assert.True(Field("burst1").GetComponent<Particle2DSystem>().isPlaying);
        Tap();
        World.Play("wait 1");
        Assert.Equal(("eBeforeStone1", true), (Step, Shown(Field("stone1"))));
        Tap();
        // The third tap plays the z clip while the truck stays stopped, and the stone is gone 1 s
        // later.
        Assert.Equal(("z", 0f), (Clip, Speed));
        World.Play("wait 1");
        Assert.Equal(("eSmashStone1", false), (Step, Shown(Field("stone1"))));
    }
}
