using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using static Scenes.Drive;

/// <summary>
/// The truck levels that load boxes (crane, forklift, grab, wheel, back): the scenario on the level root
/// `LevelParts/&lt;truck&gt;`, one stop in each numbered part (an aircraft or a red truck, with the Pos1 and
/// Pos triggers beside it, three boxes on the road and three places for them in it), the truck's carry
/// slots and its work clips. In a part the stop's target stands 3 right of the centre; the truck slows from
/// 5 left of the centre and stops at about 3 left of it.
/// </summary>
public static partial class Scenes
{
    /// <summary>Each level: its scenario, the target of the stop in part 1, 2, ..., the slots under
    /// Armature/slots that carry a box, and the work clips (one second each).</summary>
    static readonly (string truck, Type script, string[] stops, string[] slots, string clips)[] BoxLevels =
    {
        ("crane", typeof(CraneScenarios), new[] { "aircraft", "redtruck" }, new[] { "crane_2" }, "1 2 3"),
        ("forklift", typeof(ForkliftScenarios), new[] { "aircraft", "redtruck" }, new[] { "gray_forklift_3" }, "c"),
        ("grab", typeof(GrabScenarios), new[] { "aircraft", "redtruck" }, new[] { "grab_2" }, "jia"),
        ("wheel", typeof(WheelScenarios), new[] { "redtruck" }, new[] { "gray_wheel_5" }, "1"),
        ("back", typeof(BackScenarios), new[] { "aircraft", "redtruck" }, new[] { "soil", "case_2" }, "gray_w gray_t"),
    };

    static partial void RegisterBoxLevels()
    {
        foreach (var (truck, script, stops, slots, clips) in BoxLevels)
        {
            LevelStops[truck] = (root, drive) =>
            {
                var s = (TruckScenarios)root.gameObject.AddComponent(script);
                s.driveScene = drive;
                for (int i = 0; i < stops.Length; i++) BoxStop(s, root.Find((i + 1).ToString()), stops[i]);
            };
            TruckClips[truck] = () => clips.Split(' ').Select(c => Clip(c)).ToArray();
            TruckParts[truck] = root =>
            {
                foreach (var slot in slots) Slot(slot, root.Find("Armature/slots"), 1.6f, 0.8f, truck + "85_" + slot);
            };
        }
    }

    /// <summary>A stop, grouped 3 right of the part's centre: Pos1 and Pos, the target (the aircraft above
    /// the road or the red truck on it) with its three box places and its wheels redtruck_b0..2 (a turn each
    /// the script plays), and the three boxes on the road between the truck's front and the target.</summary>
    static void BoxStop(TruckScenarios script, Transform part, string target)
    {
        var stop = Kit.Obj(target + "Stop", part, 3, 0).transform;
        Trig("Pos1", stop, -8);
        Trig("Pos", stop, -4);
        bool air = target == "aircraft";
        var t = Kit.SpriteObj(target, stop, 0, air ? 0 : TruckY + 0.3f, "Image/LevelParts/" + target, 2).transform;
        for (int i = 0; i < 3; i++)
            Kit.Add<DOTweenAnimation>(Kit.SpriteObj("redtruck_b" + i, t, -1.2f + i * 1.2f, -0.8f, "Image/LevelParts/redtruck_b", 3), a =>
            {
                a.animationType = DOTweenAnimation.AnimationType.LocalRotate;
                a.endValueV3 = new Vector3(0, 0, -360);
                a.optionalRotationMode = RotateMode.FastBeyond360;
                a.duration = 0.5f;
                a.loops = -1;
                a.easeType = Ease.Linear;
                a.autoPlay = false;
            });
        var boxes = new List<Transform>();
        var places = new List<Transform>();
        for (int i = 0; i < 3; i++)
        {
            places.Add(Kit.SpriteObj("place" + (i + 1), t, -0.8f + i * 0.8f, 0.2f, "Image/LevelParts/box_place", 3).transform);
            boxes.Add(Kit.SpriteObj("box" + (i + 1), stop, -3.8f + i * 0.6f, RoadY + 0.9f, "Image/LevelParts/box", 4).transform);
        }
        void Set(string field, object value) => script.GetType().GetField(field).SetValue(script, value);
        Set(target, t);
        Set(air ? "boxes" : "boxesBesideTruck", boxes);
        Set(air ? "boxesInAircraft" : "boxesInTruck", places);
    }
}
