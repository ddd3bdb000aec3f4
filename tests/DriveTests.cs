/*
 * Drives the driller through DriveScene and checks its movement, camera, sound, skin and how each
 * numbered road part reacts. Open loads Start, sets GameData's chosen car and truck fit, loads
 * DriveScene and runs one frame so the Truck-tagged object exists. It stores that object in a
 * static field that every helper reads, so each test must call Open first. Drive moves the truck 7
 * units left of a DefaultPartN and holds the pointer, so each part test starts from the same
 * approach. Until polls frames for events whose exact time the test does not fix.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DriveTests
{
    /// <summary>
    /// Static, so it is shared by all tests and replaced on each Open.
    /// </summary>
    static Transform truck;
    /// <summary>
    /// Looked up on every read rather than cached, so it always follows the truck Open last found.
    /// </summary>
    static Rigidbody2D Body => truck.GetComponent<Rigidbody2D>();
    static Transform Cam => Camera.main.transform;

    /// <summary>DriveScene with the driller chosen and fitted.</summary>
    static void Open(string tun = "tun_b", string lamp = "", string wheel = "0")
    {
        World.Open("Start");
        GameData.Instance.chooseCar = "driller";
        GameData.Instance.curTruckInfo = new TruckInfo { tun = tun, lamp = lamp, bodyColor = "blue", wheelNumber = wheel, wheelStyle = "b" };
        Host.LoadScene("DriveScene");
        Host.Frame();
        truck = GameObject.FindWithTag("Truck").transform;
    }

    /// <summary>Puts the truck just left of DefaultPartN and holds the pointer.</summary>
    static Transform Drive(int n, string wait = "wait 0")
    {
        World.Play("wait 0.5");
        var part = World.Find("DefaultPart" + n).transform;
        // Keeps the current height and sets z to 0; a part at x = 20 puts the truck at x = 13.
        truck.position = new Vector3(part.position.x - 7, truck.position.y, 0);
        Press();
        World.Play(wait);
        return part;
    }

    /// <summary>
    /// Presses at the camera's x and height 3, so the press lands in view however far the camera
    /// has followed. Invariant formatting keeps a point as the decimal separator in the script
    /// text.
    /// </summary>
    static void Press() => World.Play(FormattableString.Invariant($"press {Cam.position.x} 3"));
    /// <summary>
    /// Counts every matching entry in the played log, so a sound played twice gives 2.
    /// </summary>
    static int Played(string sound) => AudioPlayer.Instance.played.Count(p => p == "Sound/" + sound);
    static string State(string name) => World.Find(name).GetComponent<Animator>().CurrentState;
    static int Gold => GameData.Instance.GetGoldNum();
    /// <summary>
    /// Stops at the first frame where done holds, up to 1000 frames, then asserts, so a condition
    /// that is never met fails instead of hanging.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 1000 && !done(); i++) Host.Frame(); Assert.True(done()); }

    [Fact]
    public void DriveHoldGoesReleaseStopsCameraBoundedMusicCycles()
    {
        Open();
        var min = Cam.position.x;
        Assert.Equal(1.265f, min, 3);   // the view's left edge on the first part's
        Press();
        World.Play("wait 0.3");
        // After 0.3 s of holding, the truck has reached x = -5.
        Assert.Equal(-5, truck.position.x, 3);
        World.Play("wait 0.5");
        Assert.Equal((6f, "walk"), (Body.velocity.x, State("Armature")));
        Assert.True(AudioPlayer.Instance.IsPlaying("drive_tap"));
        World.Play("wait 2.2");
        // About 3 s in, the truck is on upward road with gravity 1, and its speed has dropped from
        // 6 to 4.8.
        Assert.Equal((Skin.RoadState.eUpward, 1f, 4.8f), (truck.GetComponent<Skin>().roadState, Body.gravityScale, Body.velocity.x));
        Assert.Equal(truck.position.x, Cam.position.x, 3);
        Assert.Equal(1, Played("design_5"));
        // Releasing stops the truck and idles the armature; the drive and drive_tap loops swap on
        // release and swap back on the next press.
        World.Play("release");
        Assert.Equal((0f, "None"), (Body.velocity.x, State("Armature")));
        Assert.Equal((true, false), (AudioPlayer.Instance.IsPlaying("drive"), AudioPlayer.Instance.IsPlaying("drive_tap")));
        Press();
        Assert.Equal((false, true), (AudioPlayer.Instance.IsPlaying("drive"), AudioPlayer.Instance.IsPlaying("drive_tap")));
        World.Play("release");
        // Moving the truck far right shows the camera's right clamp: with min = 1.265, the bound
        // is -1.265 + 166.7 = 165.435.
        truck.position = new Vector3(500, truck.position.y, 0);
        World.Play("wait 0.1");
        Assert.Equal(-min + 16.67f * 10, Cam.position.x, 2);
        // Reads the track's last character as a digit; "bgm_drive2" gives 2.
        int track = AudioPlayer.Instance.CurrentBgMusic[^1] - '0';
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
        Open();
        // Reopening plays the next of three tracks in turn: 2 gives bgm_drive3, and 3 wraps to
        // bgm_drive1.
        Assert.Equal("bgm_drive" + (track % 3 + 1), AudioPlayer.Instance.CurrentBgMusic);
    }

    [Fact]
    public void SkinColourWheelsLampTopAndSmoke()
    {
        // The tun, lamp and wheel number passed here are what the sprite and child names below are
        // checked against.
        Open("tun_c", "lamp_a", "2");
        Assert.Equal("blue_1", truck.Find("Armature/slots/slot1").GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.Equal("wheel_2_b", truck.Find("Armature/slots/wheel_b").GetComponentInChildren<SpriteRenderer>().sprite.name);
        Assert.NotNull(truck.Find("Armature/root/bone/gray_driller_2/bone1/lamp_a(Clone)"));
        var smoke = truck.Find("Armature/root/bone/gray_driller_2/2/tun_c(Clone)/smokeLittle").GetComponent<Particle2DSystem>();
        World.Play("wait 0.5");
        // While idle the smoke plays with no sideways pull; driving sets gravityX to -500, and
        // after about 2.4 s maxParticles is 80.
        Assert.Equal((true, 0f), (smoke.isPlaying, smoke.configValues.gravityX));
        Press();
        World.Play("wait 0.1");
        Assert.Equal(-500, smoke.configValues.gravityX);
        World.Play("wait 2.3");
        Assert.Equal(80, smoke.configValues.maxParticles);
    }

    /// <summary>
    /// Subclass exposing CollectCoins so the test can call it directly; driveScene has to be set on
    /// it before Collect.
    /// </summary>
    class CoinStop : TruckScenarios { public void Collect() => CollectCoins(); }

    [Fact]
    public void CoinAddsOneGoldOnLanding()
    {
        Open();
        var stop = new GameObject("stop").AddComponent<CoinStop>();
        stop.driveScene = truck.parent.GetComponent<DriveScene>();
        stop.Collect();
        // The coin is spawned under the camera at the truck's x.
        Assert.Equal(truck.position.x, Cam.Find("coin1(Clone)").position.x, 3);
        // The gold is credited between 1.9 s and 2.1 s after collecting, and the canvas counter
        // shows it.
        World.Play("wait 1.9");
        Assert.Equal(0, Gold);
        World.Play("wait 0.2");
        Assert.Equal(1, Gold);
        Assert.Equal("1", GameObject.Find("Canvas/gold").GetComponentInChildren<Text>().text);
    }

    [Fact]
    public void Part1BlocksKnockedOnceAndRemoved()
    {
        Open();
        Drive(1, "wait 1.5");
        var block = World.Find("block3");
        // Three block sounds after 1.5 s means each block was knocked once; the knocked block
        // turns into a trigger and moves right at 2 or more.
        Assert.Equal((3, true), (Played("blocks"), block.GetComponent<PolygonCollider2D>().isTrigger));
        Assert.True(block.GetComponent<Rigidbody2D>().velocity.x >= 2);
        World.Play("wait 2");
        // About 2 s later the knocked blocks have been destroyed.
        Assert.Null(World.Find("block1"));
    }

    [Fact]
    public void Part2MolesPopInTurnAndRoadBlockFlies()
    {
        Open();
        World.Play("wait 0.5");
        Assert.Equal("newAnimation_1", State("mole1"));
        Drive(2);
        // The time of the first pop is not fixed, so the test polls for it; the second mole
        // follows within 0.52 s, and the first goes back after about 1.6 s more.
        Until(() => State("mole1") == "newAnimation");
        Assert.Equal("newAnimation_1", State("mole2"));
        World.Play("wait 0.52");
        Assert.Equal("newAnimation", State("mole2"));
        World.Play("wait 1.6");
        Assert.Equal("newAnimation_1", State("mole1"));
        // The road block is launched to the right with a single roadblock sound.
        Assert.Equal((1, true), (Played("roadblock"), World.Find("luzhang").GetComponent<Rigidbody2D>().velocity.x > 0));
    }

    [Fact]
    public void Part3ChickenThenSheepAndCoinGold()
    {
        Open();
        Drive(3);
        // The sheep sound comes between 2.9 s and 3.1 s after the chicken, together with one gold.
        Until(() => Played("map_chicken") == 1);
        World.Play("wait 2.9");
        Assert.Equal(0, Played("map_sheep"));
        World.Play("wait 0.2");
        Assert.Equal((1, 1), (Played("map_sheep"), Gold));
    }

    [Fact]
    public void Part4DoveFliesBubblesPop()
    {
        Open();
        Drive(4, "wait 1.1");
        Assert.Equal("fly", State("dove"));
        var bubble = World.Find("bubble1").GetComponent<SpriteRenderer>();
        // The bubble has switched to the paoapo2 sprite and is fading; it is gone 1 s later, and
        // the dove after 19 s more.
        Assert.Equal(("paoapo2", true), (bubble.sprite.name, bubble.color.a < 1));
        World.Play("wait 1");
        Assert.Null(World.Find("bubble1"));
        World.Play("wait 19");
        Assert.Null(World.Find("dove"));
    }

    [Fact]
    public void Part5PavilionStopTouchOpensTapDrivesOn()
    {
        Open();
        Drive(5, "wait 0.5");
        // The truck slows to 2 on the approach and stops when the horn sounds.
        Assert.Equal(2, Body.velocity.x);
        Until(() => Played("map_horn") == 1);
        Assert.Equal(0, Body.velocity.x);
        string Pavilion() => World.Find("pavilion").GetComponent<SpriteRenderer>().sprite.name;
        // The first click on the pavilion gives pavilion_1 and the second gives pavilion_2 and
        // raises the arm; a new press then resumes driving at 4.8.
        World.Play("wait 0.4", "release", "click pavilion");
        Assert.Equal("pavilion_1", Pavilion());
        World.Play("wait 0.2", "click pavilion");
        Assert.Equal(("pavilion_2", true), (Pavilion(), World.Find("arm").transform.localEulerAngles.z > 0));
        Press();
        World.Play("wait 0.1");
        Assert.Equal(4.8f, Body.velocity.x, 3);
    }

    [Fact]
    public void Part6BalloonsFloatAway()
    {
        Open();
        Drive(6, "wait 1.5");
        // All three balloons rise above y = -2, each with its own sound, and the last one is
        // removed within 10 s.
        Assert.All(new[] { 1, 2, 3 }, i => Assert.True(World.Find("balloon" + i).transform.position.y > -2));
        Assert.Equal(3, Played("map_balloon"));
        World.Play("wait 10");
        Assert.Null(World.Find("balloon3"));
    }

    [Fact]
    public void Part7SnowmanJumpsEachPass()
    {
        Open();
        // Repeats the approach from the same spot; the jump count has to equal the pass number, so
        // the snowman reacts on every pass, not just the first.
        for (int pass = 1; pass <= 2; pass++)
        {
            Drive(7, "wait 1.5");
            World.Play("release");
            Assert.Equal((pass, "newAnimation"), (Played("jump"), State("snowman")));
        }
    }

    [Fact]
    public void Part8Mud()
    {
        Open();
        // The mud sprite is a child of the truck and stays disabled until the truck crosses part
        // 8.
        var mud = truck.Find("mud").GetComponent<SpriteRenderer>();
        Assert.False(mud.enabled);
        Drive(8, "wait 1.5");
        Assert.True(mud.enabled);
    }

    [Fact]
    public void Part9EndGoldMusicFireworksNextToCleanCar()
    {
        Open();
        var part = Drive(9, "wait 0.6");
        // Part 9 slows the truck to 2 and credits one gold at the end.
        Assert.Equal(2, Body.velocity.x);
        Until(() => Gold == 1);
        bool Firework(int i) => part.Find("ParticlePos" + i + "/firework1").GetComponent<ParticleSystem>().isPlaying;
        Assert.Equal((true, true), (AudioPlayer.Instance.IsPlaying("map_end"), World.Find("btn_next").activeInHierarchy));
        World.Play("wait 0.2");
        // The fireworks start in turn: the first by 0.8 s, the second not yet, the third by 2.3 s,
        // when the truck has also stopped.
        Assert.Equal((true, false), (Firework(1), Firework(2)));
        World.Play("wait 1.5");
        Assert.Equal((true, 0f), (Firework(3), Body.velocity.x));
        // The next button requests a category-page interstitial, loads CleanCar and stops the end
        // music.
        World.Play("release", "click btn_next", "wait 0.1");
        Assert.Contains("interstitial categorypage", ADManager.instance.requests);
        Assert.Equal("CleanCar", Host.ActiveScene);
        Assert.False(AudioPlayer.Instance.IsPlaying("map_end"));
    }
}
