using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The truck fitting screen (choosecar) and the trucks it dresses (GamePrefab/&lt;car&gt;). The step panels
/// wait off the right edge of the strip along the bottom; the truck stands under `main` above it; the spray
/// can hangs above the top-right corner and the Next button waits off the right edge.
/// </summary>
public static partial class Scenes
{
    /// <summary>The choices in the lists, by the names TruckInfo keeps: wheel numbers, lamps and tops (the
    /// lamps and tops are those the DriveScene builder makes for Skin).</summary>
    public static readonly string[] ChooseWheels = { "1", "2", "3", "4", "5", "6" };
    public static readonly string[] ChooseLamps = { "lamp_a", "lamp_b", "lamp_c" };
    public static readonly string[] ChooseTuns = { "tun_a", "tun_b", "tun_c" };
    static readonly string[] ChooseColors = { "red", "blue", "green", "yellow", "Violet" };
    /// <summary>The wheels of each truck that has the wheel step; the small trucks take the small art.</summary>
    static readonly Dictionary<string, int> TruckWheels = new Dictionary<string, int>
    {
        ["driller"] = 2, ["dumper"] = 3, ["back"] = 2, ["crane"] = 3, ["concrete"] = 3, ["forklift"] = 2, ["grab"] = 2, ["wheel"] = 2,
    };
    static readonly string[] SmallTrucks = { "forklift", "back" };

    static partial void RegisterChooseCar()
    {
        Host.RegisterScene("choosecar", BuildChooseCar);
        foreach (var car in Cars) Host.RegisterPrefab("GamePrefab/" + car, () => DressTruck(car));
        // The tops' effects: tun_a is a 2D emitter (UIManager.ShowParticle), the others particle systems.
        foreach (var tun in ChooseTuns)
            Host.RegisterPrefab("Particle/Prefab/" + tun, () =>
            {
                var go = Kit.Obj(tun);
                if (tun == "tun_a") Kit.Add<Particle2DSystem>(go); else Kit.Add<ParticleSystem>(go);
            });
    }

    /// <summary>A truck as UI_chooseCar and dressCar find it: the root (its place under mainTrans, dressCar,
    /// and the trigger box the spray can crosses), the one-letter paint parts under `color` beside a
    /// `shadow` that is never painted, the wheels under `wheel` for a truck with the wheel step, and, but
    /// for the tower, the hidden `lamp` with its `animator` (a looping clip per lamp) and the hidden `tun`.</summary>
    public static GameObject DressTruck(string car)
    {
        var root = Kit.UI(car, null, 0, 0, 600, 360);
        Kit.Add<dressCar>(root, d => d.isbigCar = !SmallTrucks.Contains(car));
        Kit.Box(root, 600, 360, true);
        var color = Kit.UI("color", root.transform, 0, 0, 600, 360).transform;
        Kit.Img("shadow", color, 0, -170, 600, 40, "Image/ChooseCar/shadow");
        string[] parts = { "a", "b", "c" };
        for (int i = 0; i < parts.Length; i++)
            Kit.Img(parts[i], color, -200 + 200 * i, 20, 200, 240, $"Image/ChooseCar/{car}/gray_{car}_{parts[i]}");
        if (TruckWheels.TryGetValue(car, out int wheels))
        {
            var wheel = Kit.UI("wheel", root.transform, 0, -140, 600, 120).transform;
            for (int i = 0; i < wheels; i++)
                Kit.Img("wheel_" + i, wheel, -220 + 440f * i / (wheels - 1), 0, 120, 120, "Image/ChooseCar/big/wheel_0");
        }
        if (car == "tower") return root;
        var lamp = Kit.Img("lamp", root.transform, 150, 200, 100, 80).gameObject;
        var clips = ChooseLamps.Select(n => new AnimationClip { name = n, length = 1f, isLooping = true }).ToArray();
        Kit.Add<Animator>(Kit.Obj("animator", lamp.transform), a => a.runtimeAnimatorController = new RuntimeAnimatorController(clips));
        lamp.SetActive(false);
        Kit.Img("tun", root.transform, -150, 200, 100, 80).gameObject.SetActive(false);
        return root;
    }

    static void BuildChooseCar()
    {
        var canvas = Kit.CameraAndCanvas();
        var chooseUI = Kit.UI("chooseUI", canvas, 0, 0, 1920, 1080).transform;
        Kit.Add<RawImage>(Kit.UI("bg", chooseUI, 0, -390, 1920, 300), r => { r.texture = Resources.Load<Texture2D>("Image/ChooseCar/bg"); r.raycastTarget = false; });
        Transform Panel(string name, Transform parent, float x) => Kit.UI(name, parent, x, parent == chooseUI ? -390 : 0, 1920, 300).transform;
        // A choice: its picture and the box the scene's point raycasts find.
        void Items(string[] names, Transform parent, float x0, string art = "")
        {
            for (int i = 0; i < names.Length; i++)
                Kit.Box(Kit.Img(names[i], parent, x0 + 200 * i, 0, 150, 150, "Image/ChooseCar/" + art + names[i]).gameObject, 150, 150);
        }
        Items(ChooseColors, Panel("color", chooseUI, 2200), -400);
        var wheel = Panel("wheel", chooseUI, 2200);
        Kit.Add<Image>(wheel.gameObject, i => i.color = new Color(1, 1, 1, 0));
        var content = Panel("Content", wheel, 0);
        Kit.Add<ScrollRect>(wheel.gameObject, s => { s.content = (RectTransform)content; s.vertical = false; });
        Items(ChooseWheels, content, -500, "wheel_");
        var lamp = Panel("lamp", chooseUI, 2200);
        Items(ChooseLamps, lamp, -700);
        Items(ChooseTuns, Panel("tun", lamp, 0), 300);

        var main = Kit.UI("main", canvas, -250, 80, 600, 360).transform;
        var ui = Kit.Add<UI_chooseCar>(Kit.UI("chooseCar", canvas, 910, 428, 0, 0), c => { c.mainTrans = main; c.chooseUI = chooseUI; });
        // The can hangs from its bottom-right corner, so at (87, 112) it is above the screen and at y -180
        // it shows in the corner; the Next button, pivoted on its left edge, is off the screen at x 51.
        var spray = Kit.Img("spray", ui.transform, 87, 112, 120, 200, "Image/ChooseCar/spray");
        spray.rectTransform.pivot = new Vector2(1, 0);
        Kit.Box(spray.gameObject, 120, 200, false, -60, 100);
        Kit.Add<Rigidbody2D>(spray.gameObject, b => b.isKinematic = true);
        Kit.Add<Particle2DSystem>(Kit.Obj("particle", spray.transform, -100, 190));
        var next = Kit.Btn("btn_next", ui.transform, 51, 10, ui, "NextBtnClick", 150, 120);
        next.image.rectTransform.pivot = new Vector2(0, 0.5f);
        Kit.Btn("btn_quit", canvas, -860, 440, ui, "QuitBtnClick", 120, 120);
    }
}
