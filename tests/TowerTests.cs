/*
 * Drives the crane scene with scripted taps, waits and clicks, then checks named scene objects
 * after each step. Each test opens a fresh world, so no state carries between tests. The tests
 * cover the chosen colour, lifting and swinging a brick, a hit and a miss, and finishing the
 * house.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TowerTests
{
    // A tap is two frames; the lift and carry take 3 s from the press, so this wait ends as the swing starts.
    const string ToSwing = "wait 2.96";
    /// <summary>
    /// Each lookup finds the object by name on every access, so it stays valid across scene loads.
    /// </summary>
    static Transform Hook => World.Find("gray_tower_2").transform;
    static Transform Trolley => World.Find("tower_1").transform;
    static Transform Brick(int i) => World.Find("brick" + i).transform;
    static float CarryX => World.Find("houseFrame").transform.position.x;

    [Fact]
    public void TheCraneTakesTheColourChosen()
    {
        World.Open("Start");
        // The choice goes into GameData before TowerScene loads, and one frame lets the scene read
        // it.
        GameData.Instance.chooseCar = "tower";
        GameData.Instance.curTruckInfo.bodyColor = "yellow";
        Host.LoadScene("TowerScene");
        Host.Frame();
        foreach (var (name, sprite) in new[] { ("gray_tower_1", "yellow_tower_1"), ("gray_tower_4", "yellow_tower_4"), ("gray_tower_2", "yellow_tower_2") })
            Assert.Equal(sprite, World.Find(name).GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void ATapLiftsTheNextBrickAndSwingsItOverTheHouseUntilTheNextTap()
    {
        World.Open("TowerScene");
        World.Play("tap 3 0", "wait 0.96");
        Assert.Equal(Hook, Brick(0).parent);
        Assert.Equal(0.8f, Hook.localPosition.y, 2);
        // The second tap lands while the brick is still moving, and 1.96 s later the trolley rests
        // at its carry position.
        World.Play("tap 3 0", "wait 1.96");   // a tap while it moves does nothing
        Assert.Equal(new Vector3(1.36f, 2.71f, 0), Trolley.localPosition);
        // The swing spans 0.64 either side of CarryX: it is at +0.64 after one second and at -0.64
        // two seconds later, checked to one decimal.
        World.Play("wait 1");
        Assert.Equal(CarryX + 0.64f, Trolley.position.x, 1);
        World.Play("wait 2");
        Assert.Equal(CarryX - 0.64f, Trolley.position.x, 1);
        Assert.Equal(Hook, Brick(0).parent);
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Start", Host.ActiveScene);
    }

    [Fact]
    public void AHitSetsTheBrickInItsPlaceAndAMissDropsItBackToThePile()
    {
        World.Open("TowerScene");
        // A tap 0.2 s into the swing counts as a hit, and after two seconds the brick sits on
        // place0 with that place's sorting order.
        World.Play("tap 3 0", ToSwing, "wait 0.2", "tap 3 0", "wait 2");
        var place = World.Find("place0").transform;
        Assert.Equal(World.Find("1").transform, Brick(0).parent);
        Assert.Equal(place.position, Brick(0).position);
        Assert.Equal(place.GetComponent<SpriteRenderer>().sortingOrder, Brick(0).GetComponent<SpriteRenderer>().sortingOrder);
        // A tap one second into the swing misses, and one second later the brick has fallen to y
        // -4.3.
        World.Play("wait 1", "tap 3 0", ToSwing, "wait 1", "tap 3 0", "wait 1");
        Assert.Equal(-4.3f, Brick(1).position.y, 2);
        // Another 0.6 s puts the missed brick back at the pile's origin, fully opaque, and the
        // next tap lifts that same brick again.
        World.Play("wait 0.6");
        Assert.Equal(World.Find("brikRoot").transform, Brick(1).parent);
        Assert.Equal(Vector3.zero, Brick(1).localPosition);
        Assert.Equal(1f, Brick(1).GetComponent<SpriteRenderer>().color.a);
        World.Play("wait 1.4", "tap 3 0", "wait 0.1");
        Assert.Equal(Hook, Brick(1).parent);
    }

    [Fact]
    public void TheLastBrickShowsTheHouseWinsACoinAndGoesBackToTheStartMenu()
    {
        World.Open("TowerScene");
        // Four hits fill the house.
        for (int i = 0; i < 4; i++) World.Play("tap 3 0", ToSwing, "wait 0.2", "tap 3 0", "wait 3");
        var house = World.Find("house").GetComponent<SpriteRenderer>();
        Assert.True(house.enabled);
        Assert.True(World.Find("Sparkleyellow").GetComponent<ParticleSystem>().isPlaying);
        Assert.Equal(0, GameData.Instance.GetGoldNum());
        Assert.Null(World.Find("levelUp"));
        // The coin and levelUp arrive only after about a second more.
        World.Play("wait 1.1");
        Assert.Equal(1, GameData.Instance.GetGoldNum());
        Assert.Equal("1", World.Find("gold").GetComponentInChildren<Text>().text);
        Assert.NotNull(World.Find("levelUp"));
        // The return to Start comes between 7.8 and 8.1 s later.
        World.Play("wait 7.8");
        Assert.Equal("TowerScene", Host.ActiveScene);
        World.Play("wait 0.3");
        Assert.Equal("Start", Host.ActiveScene);
    }
}
