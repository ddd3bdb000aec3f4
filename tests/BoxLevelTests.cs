/*
 * Drives each box-loading level of DriveScene through its stops and checks how boxes are loaded.
 * Open writes the chosen car and a truck fit into the shared GameData, loads the scene one or more
 * times and parks the truck 9 units left of level part 1. It stores the truck and the car's
 * TruckScenarios in static fields that every helper reads, so each test calls Open first. Box
 * lists are read by reflection from public fields chosen by the stop kind. Tap and Press act at
 * the camera's x, so the pointer stays over the moving truck.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The truck levels that load boxes: each stop (an aircraft or a red truck in a level part) is
/// driven to, loaded box by box with taps, and left with a tap; three boxes at each stop.</summary>
public class BoxLevelTests
{
    /// <summary>
    /// Static and set only by Open; every helper below reads them, so a test that skips Open hits a
    /// null reference.
    /// </summary>
    static Transform truck;
    static TruckScenarios level;
    static Rigidbody2D Body => truck.GetComponent<Rigidbody2D>();
    static int Gold => GameData.Instance.GetGoldNum();
    static float CamX => Camera.main.transform.position.x;
    /// <summary>
    /// Reads a public List&lt;Transform&gt; field by name through reflection; a missing field
    /// yields null, so a caller's Count or ToList then throws.
    /// </summary>
    static List<Transform> List(string field) => (List<Transform>)level.GetType().GetField(field)?.GetValue(level);
    /// <summary>
    /// Maps a stop kind to its two lists: "aircraft" gives boxes and boxesInAircraft, and any other
    /// kind, such as "redtruck", gives boxesBesideTruck and boxesInTruck.
    /// </summary>
    static (string from, string to) Lists(string target) => target == "aircraft" ? ("boxes", "boxesInAircraft") : ("boxesBesideTruck", "boxesInTruck");
    /// <summary>
    /// Steps up to 2000 frames while the condition is false; the final Assert evaluates it once
    /// more, so a timeout fails the test instead of passing quietly.
    /// </summary>
    static void Until(Func<bool> done) { for (int i = 0; i < 2000 && !done(); i++) Host.Frame(); Assert.True(done()); }
    /// <summary>
    /// Invariant formatting keeps the decimal point a dot in the command string whatever the
    /// machine culture.
    /// </summary>
    static void Tap() => World.Play(FormattableString.Invariant($"tap {CamX} 3"));
    static void Press() => World.Play(FormattableString.Invariant($"press {CamX} 3"));

    /// <summary>DriveScene with this truck (opened this many times), put just left of its first level part.</summary>
    static void Open(string car, int visits = 1)
    {
        World.Open("Start");
        GameData.Instance.chooseCar = car;
        GameData.Instance.curTruckInfo = new TruckInfo { tun = "", lamp = "", bodyColor = "red", wheelNumber = "", wheelStyle = "" };
        // Loading DriveScene this many times counts as playing the level that often; the replay
        // test passes 2.
        for (int v = 0; v < visits; v++)
        {
            Host.LoadScene("DriveScene");
            Host.Frame();
            World.Play("wait 0.5");
        }
        truck = GameObject.FindWithTag("Truck").transform;
        // The level object under DriveScene is named after the car, so a car with no child of that
        // name throws here.
        level = World.Find("DriveScene").transform.Find(car).GetComponent<TruckScenarios>();
        // Only x changes, to 9 units left of part 1; y is kept and z set to 0.
        truck.position = new Vector3(Part(1).position.x - 9, truck.position.y, 0);
    }

    /// <summary>The level's part n on the road.</summary>
    static Transform Part(int n) => World.Find("playPartRoot").transform.Find(n.ToString());

    /// <summary>Each stop: "target removed|flies drift", the drift being how far the truck crept while loading.</summary>
    [Theory]
    [InlineData("crane", "aircraft removed 0", "redtruck removed 0")]
    [InlineData("forklift", "aircraft flies 0.2", "redtruck removed 0.2")]
    [InlineData("grab", "aircraft flies 0.2", "redtruck removed 0.2")]
    [InlineData("wheel", "redtruck removed 0")]
    [InlineData("back", "aircraft removed 0", "redtruck removed 0")]
    public void LevelLoadsEachStopWinsACoinEachAndDrivesOn(string car, params string[] stops)
    {
        Open(car);
        // The pointer is held down from here until the release at the first stop.
        Press();
        for (int n = 0; n < stops.Length; n++)
        {
            // A stop such as "aircraft flies 0.2" splits into w[0] "aircraft" (kind and field
            // name), w[1] "flies" (fate) and w[2] "0.2" (drift).
            var w = stops[n].Split(' ');
            var (from, to) = Lists(w[0]);
            // The target is read from a public field named like the kind; its parent is the stop
            // whose Pos collider marks arrival.
            var target = (Transform)level.GetType().GetField(w[0]).GetValue(level);
            var stop = target.parent;
            // Arrival is when the stop's Pos BoxCollider2D turns disabled; the release that
            // follows must leave the truck standing with zero x velocity.
            Until(() => !stop.Find("Pos").GetComponent<BoxCollider2D>().enabled);
            World.Play("wait 0.1", "release");
            Assert.Equal(0, Body.velocity.x);
            // Copied with ToList, so the index checks below still see the original three boxes and
            // places after the live lists empty.
            var boxes = List(from).ToList();
            var places = List(to).ToList();
            float x0 = truck.position.x;
            // One tap per box: after each tap the source list must drop to left (2, 1, then 0);
            // the 1.1 s wait lets the running carry finish before the next tap.
            for (int left = 2; left >= 0; left--)
            {
                Tap();
                Until(() => List(from).Count == left);
                if (left > 0) World.Play("wait 1.1");
            }
            for (int i = 0; i < 3; i++)
                Assert.Equal((target, places[i].localPosition, true), (boxes[i].parent, boxes[i].localPosition, boxes[i].gameObject.activeSelf));
            foreach (var s in stops)
            {
                var (f, t) = Lists(s.Split(' ')[0]);
                // Stops up to and including n must have both lists empty; later stops still hold 3
                // and 3. With two stops at n 0, the aircraft lists read (0, 0) and the red truck
                // lists (3, 3).
                int count = Array.IndexOf(stops, s) <= n ? 0 : 3;
                Assert.Equal((count, count), (List(f).Count, List(t).Count));
            }
            // The truck's creep while loading must match the drift to 3 decimal places, for
            // example 0.2 for forklift.
            Assert.Equal(float.Parse(w[2], System.Globalization.CultureInfo.InvariantCulture), truck.position.x - x0, 3);
            // One coin per stop, so after zero-based stop n the gold must reach n + 1.
            Until(() => Gold == n + 1);
            World.Play("wait 1.2");
            // "removed" means the target object was destroyed, which Unity's == null reports;
            // "flies" means it still exists and has risen above local y 1.
            Assert.True(w[1] == "removed" ? target == null : target.localPosition.y > 1);
            Press();
            World.Play("wait 0.1");
            Assert.True(Body.velocity.x >= 4.8f);
        }
        // The truck must pass 8.4 units beyond the last stop's level part, and the gold must equal
        // the number of stops.
        Until(() => truck.position.x > Part(stops.Length).position.x + 8.4f);
        Assert.Equal(stops.Length, Gold);
    }

    [Fact]
    public void TapsWhileTheCraneCarriesABoxStartNoSecondCarry()
    {
        Open("crane");
        Press();
        Until(() => !World.Find("aircraftStop").transform.Find("Pos").GetComponent<BoxCollider2D>().enabled);
        World.Play("wait 0.1", "release");
        var boxes = List("boxes").ToList();
        var arm = truck.Find("Armature").GetComponent<Animator>();
        // The first tap starts clip 1; the tap 0.5 s later lands inside it.
        Tap();
        World.Play("wait 0.5");
        Tap();                                  // during clip 1
        World.Play("wait 1");
        // A second later the arm is in state 2 with box 0 under crane_2, so the tap during clip 1
        // did not start another carry.
        Assert.Equal(("2", "crane_2"), (arm.CurrentState, boxes[0].parent.name));
        Tap();                                  // during clip 2
        World.Play("wait 1");
        Assert.Equal(("3", 2), (arm.CurrentState, List("boxes").Count));
        Tap();                                  // during clip 3
        World.Play("wait 1");
        // After clip 3 the arm is idle, 2 boxes remain and box 1 is still at aircraftStop, so the
        // taps during clips 2 and 3 carried nothing.
        Assert.Equal(("None", 2, "aircraftStop"), (arm.CurrentState, List("boxes").Count, boxes[1].parent.name));
        // A tap while idle does start a carry: state 1 begins and box 1 has not moved yet.
        Tap();
        World.Play("wait 0.5");
        Assert.Equal(("1", "aircraftStop"), (arm.CurrentState, boxes[1].parent.name));
    }

    [Fact]
    public void ALevelPlayedAgainCarriesOneBoxATap()
    {
        // The scene is loaded twice so the level counts as played again; one tap must still leave
        // exactly 2 boxes.
        Open("crane", 2);
        Press();
        Until(() => !World.Find("aircraftStop").transform.Find("Pos").GetComponent<BoxCollider2D>().enabled);
        World.Play("wait 0.1", "release");
        Tap();
        Until(() => List("boxes").Count < 3);
        World.Play("wait 1");
        Assert.Equal(2, List("boxes").Count);
    }
}
