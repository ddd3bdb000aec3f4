using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The toy shelves (PutToy): on the Canvas the shelves, eight places in two rows, hidden until they hold a
/// toy; the list of toys won along the bottom, `ItemView/box1/ScrollRect`, with its hidden slot template
/// `ItemPrefab`; and the back button. The star burst the shelves show is a prefab of its own.
/// </summary>
public static partial class Scenes
{
    /// <summary>Shelf i's middle in canvas pixels: four across, two rows.</summary>
    public static Vector2 ShelfAt(int i) => new Vector2(-600 + 400 * (i % 4), 330 - 300 * (i / 4));
    /// <summary>List slot i's middle in canvas pixels: the list starts at x -850 with 20 padding, its
    /// 200-pixel cells 10 apart.</summary>
    public static Vector2 SlotAt(int i) => new Vector2(-850 + 20 + 210 * i + 100, -380);

    static partial void RegisterPutToy()
    {
        Host.RegisterScene("PutToy", BuildPutToy);
        Host.RegisterPrefab("Particle/Prefab/boomstar", () => Kit.Add<ParticleSystem>(Kit.Obj("boomstar")));
    }

    static void BuildPutToy()
    {
        var canvas = Kit.CameraAndCanvas();
        Kit.Img("bg", canvas, 0, 0, 1920, 1080, Doll("puttoy_bg")).raycastTarget = false;
        var put = Kit.Add<PutToy>(canvas.gameObject);

        // The boards are drawn under the places; the places themselves (named by their index) hold the
        // toy's Image, its icon and its shadow.
        var boards = Kit.UI("boards", canvas, 0, 0, 1920, 1080).transform;
        var shelves = Kit.UI("shelves", canvas, 0, 0, 1920, 1080).transform;
        for (int i = 0; i < 8; i++)
        {
            var at = ShelfAt(i);
            Kit.Img("board", boards, at.x, at.y - 70, 300, 40, Doll("board")).raycastTarget = false;
            var shelf = Kit.Img(i.ToString(), shelves, at.x, at.y, 100, 100).gameObject;
            Kit.Img("shadow", shelf.transform, 0, -50, 120, 30, Doll("shadow")).raycastTarget = false;
            Kit.Img("icon", shelf.transform, 0, 0, 100, 100).raycastTarget = false;
            Kit.Add<UGUIDrag>(shelf);
            Kit.Add<Toy>(shelf);
            shelf.SetActive(false);
        }
        put.shelves = shelves;

        // The list scrolls sideways; its pivot is its left edge, where the content starts.
        var box1 = Kit.Img("box1", Kit.UI("ItemView", canvas, 0, -380, 1800, 260).transform, 0, 0, 1800, 260, Doll("box1"));
        box1.raycastTarget = false;
        var scroll = Kit.Img("ScrollRect", box1.transform, -850, 0, 1700, 220);
        scroll.color = new Color(1, 1, 1, 0);
        ((RectTransform)scroll.transform).pivot = new Vector2(0, 0.5f);
        var content = Kit.UI("Content", scroll.transform, 0, 0, 0, 200);
        Kit.Add<GridLayoutGroup>(content, g => { g.cellSize = new Vector2(200, 200); g.spacing = new Vector2(10, 0); g.padding = new RectOffset(20, 20, 0, 0); });
        Kit.Add<ScrollRect>(scroll.gameObject, s => { s.content = (RectTransform)content.transform; s.vertical = false; });
        var slot = Kit.Img("ItemPrefab", scroll.transform, 0, 0, 200, 200, Doll("slot"));
        slot.raycastTarget = false;
        var icon = Kit.Img("icon", slot.transform, 0, 0, 100, 100).gameObject;
        Kit.Add<UGUIDrag>(icon);
        Kit.Add<Toy>(icon);

        Kit.Btn("btn_back", canvas, 860, 440, put, "OnBtnBack");
    }
}
