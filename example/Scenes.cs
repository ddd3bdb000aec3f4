using UnityEngine;

/// <summary>
/// The scenes and prefabs the host registers, each scene in a file of its own. Each builder makes only
/// the objects, components, names and field values that the scripts find or read.
/// </summary>
public static partial class Scenes
{
    /// <summary>Clears the engine stand-in, registers every scene and prefab, and opens the splash.</summary>
    public static void Start()
    {
        Register();
        Host.LoadScene("startAnimation");
    }

    public static void Register()
    {
        Host.Reset();
        Host.RegisterScene("startAnimation", BuildSplash);
        Host.RegisterScene("Start", BuildStart);
        RegisterChooseCar();
        RegisterDrive();
        RegisterLevels();
        RegisterTower();
        RegisterCleanCar();
        RegisterDollmachine();
        RegisterPutToy();
        RegisterMoreGames();
    }

    static partial void RegisterChooseCar();
    static partial void RegisterDrive();
    static partial void RegisterLevels();
    static partial void RegisterTower();
    static partial void RegisterCleanCar();
    static partial void RegisterDollmachine();
    static partial void RegisterPutToy();
    static partial void RegisterMoreGames();
    /// <summary>Adds the more-games panel to the Start scene's Canvas.</summary>
    static partial void BuildMoreGames(Transform canvas);

    public static readonly string[] Cars = { "bulldozer", "concrete", "crane", "driller", "dumper", "excavator", "forklift", "grab", "wheel", "wrecking", "tower", "back" };

    static void BuildSplash()
    {
        var canvas = Kit.CameraAndCanvas();
        Kit.Img("bg", canvas, 0, 0, 1920, 1080, "Image/startAnimation/bg");
        Kit.Add<UI_startAnimation>(canvas.gameObject);
    }

    static void BuildStart()
    {
        var canvas = Kit.CameraAndCanvas();
        Kit.Img("bg", canvas, 0, 0, 1920, 1080, "Image/Start/bg").raycastTarget = false;
        var ui = Kit.Add<UI_Start>(canvas.gameObject);
        var rect = Kit.UI("Rect", canvas, 0, -100, 1920, 600);
        var content = Kit.UI("Content", rect.transform, 0, 0, 1920, 600);
        Kit.Add<UnityEngine.UI.ScrollRect>(rect, s => { s.content = (RectTransform)content.transform; s.vertical = false; });
        Kit.Add<UnityEngine.UI.Image>(rect, i => i.color = new Color(1, 1, 1, 0));
        // With the saved offset of 2891.3 the twelve buttons fill the screen from left to right.
        var locks = new System.Collections.Generic.List<GameObject>();
        for (int i = 0; i < Cars.Length; i++)
        {
            var b = Kit.Btn(Cars[i], content.transform, -2891.3f - 880 + i * 160, 0, ui, "GameBtnClick", 150, 300);
            if (i >= 8)
            {
                var mark = Kit.Img("lock", b.transform, 50, 120, 60, 60, "Image/Start/lock");
                mark.raycastTarget = false;
                locks.Add(mark.gameObject);
            }
        }
        Kit.Add<LockCon>(canvas.gameObject, l => l.locks = locks.ToArray());
        Kit.Img("sign", canvas, 0, 380, 600, 200);
        var evalute = Kit.Btn("btn_evalute", canvas, 800, 420, ui, "EvaluteBtnClick", 200, 100);
        Kit.Txt("txt_evalute", evalute.transform);
        Kit.Btn("btn_parent", canvas, 800, -440, ui, "ParentBtnClick");
        Kit.Btn("btn_dollmachine", canvas, -800, -440, ui, "DollMachineBtnClick");
        BuildMoreGames(canvas);
    }
}
