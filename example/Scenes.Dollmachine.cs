using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The claw machine (Dollmachine): the machine with its toys on the floor, the arm with its claw, the
/// lever `Pole`, the drop and unlock buttons, the chute `hole`, and on the Canvas the basket and back
/// buttons, the pay panel template with six coins and the first-visit tip.
/// </summary>
public static partial class Scenes
{
    /// <summary>The toys lie on the floor (top at y -1.5) from x -1.6, 1.6 apart, each a body with one
    /// collider part 0.8 wide and 1 high, so the claw keeps touching the toy it carries and lets go of it
    /// without touching it anew; the arm rests over the chute at x -4 and y 4.71.</summary>
    public static readonly string[] MachineToys = { "bear", "duck", "rabbit", "panda" };
    const float ToyX0 = -1.6f, ToyStep = 1.6f, MachineFloor = -1.5f;
    /// <summary>The lever; holding left of its middle steers the arm left, right of it right.</summary>
    public static readonly Vector2 PoleAt = new Vector2(6.5f, -3.2f);

    static partial void RegisterDollmachine() => Host.RegisterScene("Dollmachine", BuildDollmachine);

    static string Doll(string name) => "Image/Dollmachine/" + name;

    static void BuildDollmachine()
    {
        var canvas = Kit.CameraAndCanvas();
        var m = Kit.SpriteObj("Dollmachine", null, 0, 0, Doll("bg"), -10);
        var machine = m.transform;
        var dm = Kit.Add<Dollmachine>(m);

        // The glass box: toys on the floor, each a sprite of its name with its collider part under it.
        var box = Kit.SpriteObj("Box", machine, 0, 0, Doll("box"), -5).transform;
        var toys = Kit.Obj("Toys", box).transform;
        for (int i = 0; i < MachineToys.Length; i++)
        {
            var toy = Kit.SpriteObj(MachineToys[i], toys, ToyX0 + i * ToyStep, MachineFloor + 0.5f, Doll(MachineToys[i]), 1);
            Kit.Add<Rigidbody2D>(toy, r => { r.isKinematic = true; r.gravityScale = 0; });
            Kit.Box(Kit.Obj("shape", toy.transform), 0.8f, 1f);
        }
        // The floor, under the whole reach of the arm: the halves' tips reach it (at arm height 0.4) before
        // the palm would, so a drop on no toy ends as a grab on the bottom's owner, a miss.
        var bottom = Kit.Obj("bottom", box, 0, MachineFloor - 0.5f);
        Kit.Box(bottom, 10, 1);

        // The arm (one body for the whole claw): `frame`, the palm's trigger, with the two halves hanging
        // 0.6 either side of it down to 0.9 below the palm; closing swings each half 90 degrees inward.
        var arm = Kit.SpriteObj("arm", machine, -4, 4.71f, Doll("arm"), 3);
        Kit.Add<Rigidbody2D>(arm, r => { r.isKinematic = true; r.gravityScale = 0; });
        var frame = Kit.SpriteObj("frame", arm.transform, 0, -0.9f, Doll("frame"), 3);
        Kit.Box(frame, 0.6f, 0.2f, true);
        Kit.Add<TriggerEvent>(frame);
        Transform Half(string name, float x)
        {
            var half = Kit.SpriteObj(name, frame.transform, x, 0.2f, Doll(name), 4);
            Kit.Box(half, 0.2f, 1.2f, true, 0, -0.6f);
            Kit.Add<TriggerEvent>(half);
            Kit.Add<Clip>(half);
            return half.transform;
        }

        // Lever, drop button and unlock button, right of the arm's reach; the chute under the arm's rest.
        var pole = Kit.SpriteObj("Pole", machine, PoleAt.x, PoleAt.y, Doll("pole"), 5);
        pole.layer = LayerMask.NameToLayer("Pole");
        Kit.Box(pole, 1.6f, 1.6f);
        GameObject Touch(string name, float y, string handler)
        {
            var go = Kit.SpriteObj(name, machine, 8.3f, y, Doll(name), 5);
            Kit.Box(go, 1.2f, 1.2f);
            Kit.Add<SpriteTouch>(go, s => { s.target = dm; s.handler = handler; });
            return go;
        }
        var button = Touch("button", -3.2f, "OnButtonSingleClick");
        var unlock = Touch("btnUnlock", -1.3f, "OnBtnUnlockClick");
        var hole = Kit.SpriteObj("hole", machine, -4, -2.3f, Doll("hole"), 6);

        // Templates: the empty dummy (no sprite) and the big toy show.
        var toy0 = Kit.Obj("toy0", machine);
        Kit.Add<SpriteRenderer>(toy0);
        toy0.SetActive(false);
        var show = Kit.Obj("toyShow", machine, 0, 0.5f);
        Kit.SpriteObj("light", show.transform, 0, 0, Doll("light"), 50);
        Kit.SpriteObj("icon", show.transform, 0, 0, Doll("big"), 51);
        show.SetActive(false);

        // The basket's pivot is its top-right corner: its position less half its size is its middle.
        var basket = Kit.Btn("btn_basket", canvas, -720, -340, dm, "OnBtnBasket", 200, 160);
        ((RectTransform)basket.transform).pivot = Vector2.one;
        Kit.Btn("btn_back", canvas, 860, 440, dm, "OnBtnBack");

        // The pay panel stretches over the Canvas; its six coins lie in a row along the bottom.
        var pay = Kit.UI("pay", canvas, 0, 0, 0, 0);
        var payRect = (RectTransform)pay.transform;
        payRect.anchorMin = Vector2.zero;
        payRect.anchorMax = Vector2.one;
        Kit.Img("pay_bg", pay.transform, 0, -400, 1000, 180).raycastTarget = false;
        var coins = Kit.UI("Coins", pay.transform, 0, -400, 1000, 180).transform;
        for (int i = 0; i < 6; i++)
            Kit.Btn("coin" + (i + 1), coins, -375 + 150 * i, 0, dm, "OnBtnCoin", 120, 120).image.sprite = Resources.Load<Sprite>(Doll("coin"));
        pay.SetActive(false);

        // The tip covers the screen until its quit button is pressed.
        var tipImg = Kit.Img("dollmachineTip", canvas, 0, 0, 1920, 1080, Doll("tip"));
        tipImg.color = new Color(0, 0, 0, 0.6f);
        var tip = Kit.Add<dollmachineTip>(tipImg.gameObject);
        Kit.Btn("btn_quit", tip.transform, 700, 380, tip, "QuitBtnClick", 120, 120);

        dm.toy0Prefab = toy0.transform; dm.frame = frame.transform; dm.frame1 = Half("frame1", -0.6f); dm.frame2 = Half("frame2", 0.6f);
        dm.arm = arm.transform; dm.bottom = bottom.transform; dm.pole = pole.transform; dm.button = button.transform;
        dm.btnUnlock = unlock.transform; dm.toyShowPrefab = show.transform; dm.btnBasket = basket.transform;
        dm.payPrefab = pay.transform; dm.hole = hole.transform;
    }
}
