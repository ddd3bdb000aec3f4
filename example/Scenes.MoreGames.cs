using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The more-games corner of the Start scene: moreInfo (fetches the list and pictures) and moreController
/// (the rotating btn_more icon and the panel of game cells), and the cell prefab.
/// </summary>
public static partial class Scenes
{
    static partial void RegisterMoreGames()
    {
        // One cell: the game's picture, its logo, its text, the download sign, and btn_more over the whole
        // cell on top (transparent), which moreController wires to the game's store page.
        Host.RegisterPrefab("MoreImage/Prefab/cell", () =>
        {
            var cell = Kit.UI("cell", null, 0, 0, 460, 380).transform;
            foreach (var (name, x, y, w, h) in new[] { ("bg_game", 0f, 60f, 434f, 240f), ("bg_icon", -170f, -120f, 108f, 108f), ("bg_download", 150f, -150f, 140f, 56f) })
                Kit.Img(name, cell, x, y, w, h).raycastTarget = false;
            Kit.Txt("txt_download", cell.Find("bg_download")).raycastTarget = false;
            Kit.Txt("txt_info", cell, -10, -120).raycastTarget = false;
            Kit.Btn("btn_more", cell, 0, 0, null, null, 460, 380).image.color = new Color(1, 1, 1, 0);
        });
    }

    static partial void BuildMoreGames(Transform canvas)
    {
        Kit.Add<moreInfo>(Kit.Obj("moreInfo", canvas));
        var root = Kit.UI("moreController", canvas, 0, 0, 1920, 1080);
        var bg = Kit.Img("bg", root.transform, -800, 420, 180, 180, "MoreImage/bg_more");
        bg.raycastTarget = false;
        bg.gameObject.SetActive(false);
        Kit.Btn("btn_more", root.transform, -800, 420, null, null);

        // The panel: a backdrop that takes the touches, the scroll view whose origin is its left middle
        // (where moreController puts Content_h's left edge; Content_v hangs from the same point), and quit.
        var more = Kit.Img("more", root.transform, 0, 0, 1920, 1080, "MoreImage/bg_panel");
        more.color = new Color(0, 0, 0, 0.6f);
        var rect = Kit.Img("Rect", more.transform, -860, -20, 1720, 840);
        rect.color = new Color(1, 1, 1, 0);
        rect.rectTransform.pivot = new Vector2(0, 0.5f);
        var scroll = Kit.Add<ScrollRect>(rect.gameObject, s => { s.horizontal = false; s.vertical = false; });
        foreach (var (name, rows) in new[] { ("Content_h", true), ("Content_v", false) })
        {
            var content = Kit.UI(name, rect.transform, 0, 0, 0, 0);
            Kit.Add<GridLayoutGroup>(content, g =>
            {
                g.cellSize = new Vector2(480, 400);
                // Landscape: the width is 480 a column plus 200, so the columns are one per two games
                // and the games fill two rows; portrait: two columns in 984.
                g.padding = rows ? new RectOffset(100, 100, 10, 9) : new RectOffset(12, 12, 100, 100);
                if (!rows) { g.constraint = GridLayoutGroup.Constraint.FixedColumnCount; g.constraintCount = 2; }
            });
        }
        scroll.content = (RectTransform)rect.transform.Find("Content_h");
        Kit.Btn("btn_quit", more.transform, 860, 440, null, null, 120, 120);
        more.gameObject.SetActive(false);
        Kit.Add<moreController>(root);
    }
}
