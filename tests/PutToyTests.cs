/*
 * Tests the toy-shelves scene, reached from Start through the claw machine's basket. Open seeds
 * PlayerPrefs with the won toys and each toy's saved place and index, clicks through to the scene
 * and finds the PutToy by type. Toys are numbered by their position in AllToys, so Toy0 is the
 * first name. Slot and Shelf turn scene coordinates into world units by dividing by 100, and Drag
 * always moves up one unit before heading to the target, which is what lifts a toy out of the
 * list.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static System.FormattableString;

public class PutToyTests
{
    /// <summary>Saves the toys won and any places ("Toy{i}_Place"/"_Index"), then opens the shelves from
    /// the Start menu through the claw machine's basket.</summary>
    static PutToy Open(string[] toys, params (int toy, string place, int index)[] places)
    {
        World.Open("Start");
        PlayerPrefs.SetInt("dollTip", 3);
        PlayerPrefsX.SetStringArray("AllToys", toys);
        foreach (var (toy, place, index) in places)
        {
            PlayerPrefs.SetString("Toy" + toy + "_Place", place);
            PlayerPrefs.SetInt("Toy" + toy + "_Index", index);
        }
        World.Play("click btn_dollmachine", "wait 0.1", "click btn_basket", "wait 0.1");
        return Object.FindObjectOfType<PutToy>();
    }

    /// <summary>
    /// Dividing by 100 converts the scene's values to world units; 250 becomes 2.5.
    /// </summary>
    static Vector2 Slot(int i) => Scenes.SlotAt(i) / 100;
    static Vector2 Shelf(int i) => Scenes.ShelfAt(i) / 100;
    /// <summary>Presses at from, goes up by one unit, then to the end, and lets go.</summary>
    static void Drag(Vector2 from, Vector2 to) =>
        World.Play(Invariant($"press {from.x} {from.y}"), Invariant($"move {from.x} {from.y + 1}"), Invariant($"move {to.x} {to.y}"), "release");
    /// <summary>A toy dragged from the list is drawn half its width (0.5) left of the pointer.</summary>
    static Vector2 ForList(Vector2 at) => at + new Vector2(0.5f, 0);

    /// <summary>
    /// The list slot for index i is the child named i under Content.
    /// </summary>
    static Transform SlotIcon(PutToy put, int i) => put.transform.Find("ItemView/box1/ScrollRect/Content/" + i + "/icon");
    static Transform ShelfOf(PutToy put, int i) => put.shelves.Find(i.ToString());
    static string Sprite(Transform t) => t.GetComponent<Image>().sprite.name;

    [Fact]
    public void ListHasASlotForEachToyWonAndShelvedToysShowOnTheirShelf()
    {
        // The rabbit (toy 2) is saved on shelf 5, so its slot is hidden and it is the only shelf
        // that is active.
        var put = Open(new[] { "bear", "duck", "rabbit" }, (2, "Shelves", 5));
        Assert.Equal("bgm_game4", AudioPlayer.Instance.CurrentBgMusic);
        Assert.Equal(3, put.transform.Find("ItemView/box1/ScrollRect/Content").childCount);
        Assert.Equal("bear", Sprite(SlotIcon(put, 0)));
        Assert.Equal("duck", Sprite(SlotIcon(put, 1)));
        Assert.True(SlotIcon(put, 1).gameObject.activeInHierarchy);
        Assert.False(SlotIcon(put, 2).gameObject.activeSelf);
        Assert.True(ShelfOf(put, 5).gameObject.activeSelf);
        Assert.Equal("rabbit", Sprite(ShelfOf(put, 5)));
        Assert.Equal(2, ShelfOf(put, 5).GetComponent<Toy>().id);
        Assert.Equal(1, put.shelves.Cast<Transform>().Count(s => s.gameObject.activeSelf));
    }

    [Fact]
    public void ToyDraggedUpOutOfTheListGoesOnTheNearestEmptyShelfElseBack()
    {
        var put = Open(new[] { "bear", "duck" });
        var duck = SlotIcon(put, 1);
        var home = duck.position;
        // A move straight to (3, -3.8), without first going up, leaves the duck in its slot.
        World.Play(Invariant($"press {Slot(1).x} {Slot(1).y}"), "move 3 -3.8");
        Assert.Equal(home, duck.position);
        World.Play("release");

        // Landing 0.6 right of and 0.6 below shelf 0 still puts the toy on shelf 0, the nearest
        // empty one; it saves Shelves/0 and plays the put and right2 sounds.
        Drag(Slot(0), ForList(Shelf(0) + new Vector2(0.6f, -0.6f)));
        Assert.True(ShelfOf(put, 0).gameObject.activeSelf);
        Assert.Equal("bear", Sprite(ShelfOf(put, 0)));
        Assert.False(SlotIcon(put, 0).gameObject.activeSelf);
        Assert.Equal("Shelves", PlayerPrefs.GetString("Toy0_Place"));
        Assert.Equal(0, PlayerPrefs.GetInt("Toy0_Index", -1));
        Assert.True(AudioPlayer.Instance.played.Contains("Sound/put") && AudioPlayer.Instance.played.Contains("Sound/right2"));
        Assert.True(World.Find("boomstar(Clone)").GetComponent<ParticleSystem>().isPlaying);

        // At (-4, 1.8) there is no empty shelf close enough, so the duck goes back to its slot and
        // no place key is written.
        Drag(Slot(1), ForList(new Vector2(-4, 1.8f)));
        Assert.Equal(home, duck.position);
        Assert.True(duck.gameObject.activeSelf);
        Assert.False(PlayerPrefs.HasKey("Toy1_Place"));
        Assert.Equal(1, put.shelves.Cast<Transform>().Count(s => s.gameObject.activeSelf));
    }

    [Fact]
    public void ToyDraggedFromAShelfGoesBackToAnEmptySlotElseBackOnTheShelf()
    {
        var put = Open(new[] { "bear", "duck" }, (0, "Shelves", 3));
        var shelf = ShelfOf(put, 3);
        var home = shelf.position;
        // The shelf's shadow hides while its toy is dragged; a release away from any slot puts the
        // toy back on its shelf.
        World.Play(Invariant($"press {Shelf(3).x} {Shelf(3).y}"), "move 2 0");
        Assert.False(shelf.Find("shadow").gameObject.activeSelf);
        World.Play("move 0 -1", "release");
        Assert.Equal(home, shelf.position);
        Assert.True(shelf.gameObject.activeSelf);

        Drag(Shelf(3), Slot(1));   // the duck's slot is taken
        Assert.True(shelf.gameObject.activeSelf);
        // A point inside the free slot 0 empties the shelf, shows its shadow again and saves
        // ScrollRect/0 for the bear.
        Drag(Shelf(3), Slot(0) + new Vector2(0.5f, 0.5f));
        Assert.False(shelf.gameObject.activeSelf);
        Assert.True(shelf.Find("shadow").gameObject.activeSelf);
        Assert.True(SlotIcon(put, 0).gameObject.activeSelf);
        Assert.Equal("bear", Sprite(SlotIcon(put, 0)));
        Assert.Equal("ScrollRect", PlayerPrefs.GetString("Toy0_Place"));
        Assert.Equal(0, PlayerPrefs.GetInt("Toy0_Index", -1));
    }

    [Fact]
    public void EachMoveSavesUnderTheMovedToysOwnKeys()
    {
        Open(new[] { "bear", "duck" }, (0, "Shelves", 3));
        Drag(Slot(1), ForList(Shelf(0)));                    // the duck onto a fresh shelf
        Drag(Shelf(3), Slot(1) + new Vector2(0.5f, 0.5f));   // the bear into the duck's old slot
        Drag(Shelf(0), Slot(0) + new Vector2(0.5f, 0.5f));   // the duck off its shelf
        Drag(Slot(1), ForList(Shelf(2)));                    // the bear out of the list again
        // After four moves, each toy's keys hold only its last place: the bear on shelf 2 and the
        // duck in slot 0.
        Assert.Equal(("Shelves", 2), (PlayerPrefs.GetString("Toy0_Place"), PlayerPrefs.GetInt("Toy0_Index")));
        Assert.Equal(("ScrollRect", 0), (PlayerPrefs.GetString("Toy1_Place"), PlayerPrefs.GetInt("Toy1_Index")));
    }

    [Fact]
    public void PlacesAreKeptOnLeavingAndComingBack()
    {
        // The rabbit is saved in slot 0, so it takes the first slot even though it is toy 2.
        var put = Open(new[] { "bear", "duck", "rabbit" }, (0, "Shelves", 6), (2, "ScrollRect", 0));
        Assert.Equal("rabbit", Sprite(SlotIcon(put, 0)));
        Drag(Slot(1), ForList(Shelf(1)));
        // Back returns to Dollmachine, and the basket reopens the shelves from the saved places.
        World.Play("click btn_back", "wait 0.1");
        Assert.Equal("Dollmachine", Host.ActiveScene);
        World.Play("click btn_basket", "wait 0.1");
        put = Object.FindObjectOfType<PutToy>();
        Assert.Equal("bear", Sprite(ShelfOf(put, 6)));
        Assert.Equal("duck", Sprite(ShelfOf(put, 1)));
        Assert.Equal(1, ShelfOf(put, 1).GetComponent<Toy>().id);
        Assert.Equal("rabbit", Sprite(SlotIcon(put, 0)));
        Assert.Equal(2, SlotIcon(put, 0).GetComponent<Toy>().id);
        Assert.False(SlotIcon(put, 1).gameObject.activeSelf || SlotIcon(put, 2).gameObject.activeSelf);
    }
}
