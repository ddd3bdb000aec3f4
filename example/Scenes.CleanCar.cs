using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The wash (CleanCar): the Canvas with UI_cleancar, the car under `main`, the tool bar `chooseUI` at the
/// bottom and the Canvas's own `brush` waiting off the right edge; and the car prefabs
/// `GamePrefab/cleanCar/&lt;car&gt;`. A tool taken out sits in the middle of the Canvas (the bar's (0, 450)),
/// over the car. A dragged tool sits 20 px left of and above the pointer; the hose paints, and its `blow`
/// and the spray's jet `collider` act, 120 px left of and 50 px above it.
/// </summary>
public static partial class Scenes
{
    /// <summary>The car's place in `main` and its size; the size of its `water` picture and of both its
    /// textures, drawn twice as large.</summary>
    static readonly Vector2 CarAt = new Vector2(0, -20);
    const int WashW = 1000, WashH = 460, TexW = WashW / 2, TexH = WashH / 2;
    /// <summary>Car-local places (canvas px; the car's y is 20 below the Canvas's): two rows of spots
    /// across the body, on the Canvas's y 0 and -140, clear of the middle where the tools come out.</summary>
    static readonly float[] SpotRows = { 20, -120 };
    static readonly float[] FoamX = { -360, -200, 200, 360 }, MudX = { -300, 300 }, DropX = { -280, 280 };
    /// <summary>The mask (car-local centre and size) lies on the brush's line (the Canvas's y 0), left of
    /// where the brush stops.</summary>
    static readonly Vector2 MaskAt = new Vector2(-270, 20), MaskSize = new Vector2(300, 160);
    /// <summary>Cars with wheels to fit (the rest run on tracks or have none).</summary>
    static readonly string[] WheeledCars = { "concrete", "crane", "driller", "dumper", "forklift", "grab", "wheel", "back" };
    static Texture2D dirtyTex, cleanTex;

    static partial void RegisterCleanCar()
    {
        Host.RegisterScene("CleanCar", BuildCleanCar);
        foreach (var car in Cars) Host.RegisterPrefab("GamePrefab/cleanCar/" + car, () => BuildCleanCarPrefab(car));
        Host.RegisterPrefab("Particle/Prefab/SparkleyellowFullScreen", () => Kit.Add<ParticleSystem>(Kit.Obj("SparkleyellowFullScreen")));
    }

    static void BuildCleanCar()
    {
        var canvas = Kit.CameraAndCanvas();
        Kit.Img("bg", canvas, 0, 0, 1920, 1080, "Image/CleanCar/bg").raycastTarget = false;
        var main = Kit.UI("main", canvas, 0, 0, 1920, 1080).transform;
        var bar = Kit.Img("chooseUI", canvas, 0, -450, 1300, 180, "Image/CleanCar/UI/bar").transform;
        var ui = Kit.Add<UI_cleancar>(canvas.gameObject, u => { u.chooseUI = bar; u.mainTrans = main; });
        var tools = new[] { ("water", "waterBtnClick"), ("bubble", "BubbleBtnClick"), ("spray", "sprayBtnClick"), ("rag", "ragBtnClick"), ("brush", "brushBtnClick") };
        for (int i = 0; i < tools.Length; i++)
        {
            var b = Kit.Btn(tools[i].Item1, bar, -420 + 210 * i, 0, ui, tools[i].Item2);
            b.image.sprite = Resources.Load<Sprite>("Image/CleanCar/UI/" + tools[i].Item1);
            b.enabled = i == 0;
            Kit.Img("mask", b.transform, 0, 0, 150, 150, "Image/CleanCar/UI/mask").gameObject.SetActive(i > 0);
            Mark(Kit.Img("right", b.transform, 50, 50, 60, 60, "Image/CleanCar/UI/right"));
            if (i < 4) Tool(b.gameObject, false);
        }
        // The hose's spout and the spray's jet: triggers at the nozzle, off until the tool is taken.
        Kit.Box(Kit.UI("blow", bar.Find("water"), -100, 30, 120, 120), 120, 120, true).gameObject.SetActive(false);
        Kit.Add<Particle2DSystem>(Kit.UI("WaterSpray", bar.Find("spray"), -100, 30));
        Kit.Box(Kit.UI("collider", bar.Find("spray"), -100, 30, 160, 160), 160, 160, true).gameObject.SetActive(false);
        Tool(Kit.Img("brush", canvas, 1150, 0, 150, 150, "Image/CleanCar/UI/brush_tool").gameObject, true);
        Kit.Btn("btn_back", canvas, 860, 440, ui, "QuitBtnClick");
    }

    /// <summary>A tool the pointer can pick up: tagged `Drag`, its box (on once its button is clicked, for
    /// the Canvas's brush from the start) and a body, so the spots it passes get trigger messages.</summary>
    static void Tool(GameObject go, bool on)
    {
        go.tag = "Drag";
        Kit.Box(go, 150, 150).enabled = on;
        Kit.Add<Rigidbody2D>(go, r => { r.isKinematic = true; r.gravityScale = 0; });
    }

    static Image Mark(Image img, float alpha = 0)
    {
        img.color = new Color(1, 1, 1, alpha);
        img.raycastTarget = false;
        return img;
    }

    /// <summary>A spot on the car: an image (clear unless `alpha`), a trigger box on the Ignore Raycast
    /// layer (so presses reach the tools over it), and its script.</summary>
    static T Spot<T>(string name, Transform parent, float x, float y, float w, float alpha = 0, float h = 0) where T : Component
    {
        var img = Mark(Kit.Img(name, parent, x, y, w, h > 0 ? h : w, "Image/CleanCar/" + name), alpha);
        img.gameObject.layer = LayerMask.NameToLayer("Ignore Raycast");
        Kit.Box(img.gameObject, w, h > 0 ? h : w, true);
        return Kit.Add<T>(img.gameObject);
    }

    static void BuildCleanCarPrefab(string car)
    {
        var root = Kit.UI(car, null, CarAt.x, CarAt.y, WashW, WashH);
        var t = root.transform;
        Kit.Add<dressCar>(root);
        var color = Kit.UI("color", t, 0, 0, WashW, WashH).transform;
        foreach (var (part, y) in new[] { ("a", -40f), ("b", 120f) }) Kit.Img(part, color, 0, y, 900, 200, "Image/ChooseCar/" + car + "/red_" + car + "_" + part);
        var wheel = Kit.UI("wheel", t, 0, -200, WashW, 120).transform;
        for (int i = 0; i < 3 && WheeledCars.Contains(car); i++) Kit.Img("wheel" + i, wheel, -300 + 300 * i, 0, 120, 120, "Image/ChooseCar/big/wheel_1");
        var lamp = Kit.Img("lamp", t, 300, 180, 100, 60, "Image/ChooseCar/big/lamp");
        Kit.Add<Animator>(Kit.UI("animator", lamp.transform, 0, 0));
        lamp.gameObject.SetActive(false);
        var tun = Kit.Img("tun", t, 150, 200, 120, 80, "Image/ChooseCar/big/tun");
        Kit.Img("smoke", tun.transform, 0, 60, 80, 80, "Image/ChooseCar/big/smoke");
        tun.gameObject.SetActive(false);

        // The mud under the foam (faded by the spray) with its foam spots, the drops the spray wets and the
        // rag wipes, and the mask the brush clears.
        var mud = Kit.Img("mud", t, 0, 0, WashW, WashH, "Image/CleanCar/mud/" + car).transform;
        foreach (var y in SpotRows) foreach (var x in FoamX) Spot<bubbleC>("bubble_spot", mud, x, y, 80);
        foreach (var y in SpotRows) foreach (var x in DropX) Spot<littlewaterCollider>("littlewater", t, x, y, 60);
        Spot<maskCollider>("mask", t, MaskAt.x, MaskAt.y, MaskSize.x, 1, MaskSize.y);

        // The dirty picture on top, its textures at half the car's size and drawn twice as large, so that a
        // brush stamp (60 texture px) is as wide as the hose's blow: DrawTexalpha (off until the hose is
        // taken) copies the clean texture into it under the nozzle, between its corner marks; its box (tagged
        // for the drawing raycast) is on only while the hose is dragged. The mud spots the blow lights lie
        // under it, in car px again.
        var water = Kit.Img("water", t, 0, 0, TexW, TexH, "Image/CleanCar/water/" + car);
        water.transform.localScale = new Vector3(2, 2, 1);
        var wmud = Kit.UI("mud", water.transform, 0, 0, 2 * TexW, 2 * TexH).transform;
        wmud.localScale = new Vector3(0.5f, 0.5f, 1);
        foreach (var y in SpotRows) foreach (var x in MudX)
            Kit.Add<Animator>(Spot<mudCollider>("mud_spot", wmud, x, y, 80, 1).gameObject, a => a.enabled = false);
        Kit.UI("LD", water.transform, -TexW / 2f, -TexH / 2f, 0, 0);
        Kit.UI("RU", water.transform, TexW / 2f, TexH / 2f, 0, 0);
        water.tag = "drawimage";
        Kit.Box(water.gameObject, TexW, TexH, true).enabled = false;
        Kit.Add<DrawTexalpha>(water.gameObject, d =>
        {
            d.nullTex = dirtyTex ??= WashTexture("dirty", new Color32(120, 90, 50, 255));
            d.temptex = cleanTex ??= WashTexture("clean", new Color32(90, 160, 230, 255));
            d.enabled = false;
        });
    }

    /// <summary>The car's picture, dirty or clean, the size of `water`: opaque over the truck's body (the
    /// Canvas's x -460 to 460, y -210 to 30) and its cab (x 20 to 360, y 30 to 170), clear around them, so
    /// only brushing over the truck counts. At the example's drag speed a stamp of the brush lands every
    /// few texture px and each counts 3600 px over the truck: a 2-unit dab counts about 130000, a stroke
    /// along the body and back about 1500000, past the 600000 the step asks.</summary>
    static Texture2D WashTexture(string name, Color32 paint)
    {
        var pix = new Color32[TexW * TexH];
        for (int y = 0; y < TexH; y++)
            for (int x = 0; x < TexW; x++)
                if ((x >= 20 && x < 480 && y >= 20 && y < 140) || (x >= 260 && x < 430 && y >= 140 && y < 210)) pix[y * TexW + x] = paint;
        var tex = new Texture2D(TexW, TexH, TextureFormat.RGBA32, false) { name = name };
        tex.SetPixels32(pix);
        return tex;
    }
}
