using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The tower crane level (TowerScene): the crane with its trolley `LineMask/tower_1` and hook
/// `gray_tower_2`, the brick pile under the hook at rest, the house frame under the hook's carry spot
/// with the brick places and the hidden house, the ground mark, and the Canvas with the back button.
/// </summary>
public static partial class Scenes
{
    /// <summary>The crane's foot. The trolley rests at local (-2.29, 2.84) with the hook let down to
    /// -2.46, as the return trip leaves them, and carries to (1.36, 2.71) with the hook up at 0.8.</summary>
    static readonly Vector2 TowerFoot = new Vector2(-3f, -4f);
    static readonly Vector2 HookRest = TowerFoot + new Vector2(-2.29f, 2.84f - 2.46f);
    /// <summary>The house frame stands under the middle of the swing; the places are from the bottom up,
    /// local to it.</summary>
    static readonly Vector2 HouseAt = new Vector2(TowerFoot.x + 1.36f, -3.2f);
    static readonly Vector2[] BrickPlaces = { new Vector2(-0.4f, -0.8f), new Vector2(0.4f, -0.8f), new Vector2(-0.4f, -0.2f), new Vector2(0.4f, -0.2f) };
    const float Ground = -4.3f;

    static partial void RegisterTower()
    {
        Host.RegisterScene("TowerScene", BuildTower);
    }

    static void BuildTower()
    {
        var canvas = Kit.CameraAndCanvas();
        Kit.SpriteObj("bg", null, 0, 0, "Image/tower/bg", -10);

        var tower = Kit.Obj("tower", null, TowerFoot.x, TowerFoot.y).transform;
        Kit.SpriteObj("gray_tower_1", tower, 0, 1.5f, "Animation/tower/gray_tower_1", 1);   // the mast
        Kit.SpriteObj("gray_tower_4", tower, 0, 3.1f, "Animation/tower/gray_tower_4", 1);   // the jib
        var trolley = Kit.Obj("tower_1", Kit.Obj("LineMask", tower).transform, -2.29f, 2.84f).transform;
        Kit.SpriteObj("gray_tower_2", trolley, 0, -2.46f, "Animation/tower/gray_tower_2", 2);  // the hook

        // The house frame, the finished house it shows at the end, and the places (seen only through
        // the bricks set in them, which take their drawing order).
        var frame = Kit.SpriteObj("houseFrame", null, HouseAt.x, HouseAt.y, "Image/tower/house_frame", 3).transform;
        Kit.SpriteObj("house", frame, 0, 0, "Image/tower/house", 4).GetComponent<SpriteRenderer>().enabled = false;
        var places = BrickPlaces.Select((p, i) =>
        {
            var place = Kit.SpriteObj("place" + i, frame, p.x, p.y, "Image/tower/brick", 5 + i);
            place.GetComponent<SpriteRenderer>().enabled = false;
            return place.transform;
        }).ToList();

        // The pile: every brick at the root's origin, the first to go drawn on top.
        var root = Kit.Obj("brikRoot", null, HookRest.x, HookRest.y).transform;
        var bricks = places.Select((p, i) => Kit.SpriteObj("brick" + i, root, 0, 0, "Image/tower/brick", 20 - i).transform).ToList();
        var ground = Kit.Obj("brikBrokenInGround", null, HouseAt.x + 2f, Ground).transform;

        // The scripts sit on the crane, so the coin flies from it; `1` holds the bricks set in the
        // house and the sparkle over it.
        var one = Kit.Obj("1", tower, HouseAt.x - TowerFoot.x, HouseAt.y - TowerFoot.y);
        Kit.Add<ParticleSystem>(Kit.Obj("Sparkleyellow", one.transform));
        Kit.Add<TowerScene>(tower.gameObject, s => s.tower = tower);
        var level = Kit.Add<TowerScenarios>(tower.gameObject, s =>
        {
            s.tower = tower; s.houseFrame = frame; s.brikRoot = root; s.brikBrokenInGround = ground;
            s.briks = bricks; s.briksInHouse = places;
        });
        Kit.Btn("btn_back", canvas, 860, 440, level, "OnBtnBack");
    }
}
