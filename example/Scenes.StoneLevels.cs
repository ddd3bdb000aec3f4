using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The stone and pit levels (bulldozer, concrete, driller, dumper, excavator, wrecking): each level's
/// scenario on its root `LevelParts/&lt;truck&gt;`, the things it works on in the numbered parts with
/// their `Pos` (stops) and `Pos1` (slows) triggers at truck height, and the trucks' work clips and parts.
/// Art comes from Image/WorkScene/&lt;truck&gt;/. The truck's box (3 wide) meets a trigger when its front
/// reaches the trigger's left edge, so it stops with its middle about 2 units left of a `Pos`.
/// </summary>
public static partial class Scenes
{
    static partial void RegisterStoneLevels() => StoneLevels.Register();

    /// <summary>The stone levels' builders and their makers.</summary>
    static class StoneLevels
    {
        const float N = float.NaN;
        static string art;

        internal static void Register()
        {
            foreach (var (truck, clip, length) in new[] { ("driller", "z", 1.5f), ("dumper", "d", 1.5f), ("excavator", "w", 1.5f), ("wrecking", "z", 1f) })
                Drive.TruckClips[truck] = () => new[] { Drive.Clip(clip, length) };
            // The bulldozer's blade bone, where a stone rides; the dumper's load slot (a small pile, the full load hidden).
            Drive.TruckParts["bulldozer"] = t => Drive.Bones(t.Find("Armature"), "root/bone/gray_bulldozer_2/gray_bulldozer_3/gray_bulldozer_31").localPosition = new Vector3(0.6f, -0.7f);
            Drive.TruckParts["dumper"] = t => Kit.SpriteObj("stone", Drive.Slot("stone", t.Find("Armature/slots"), -0.8f, 0.8f, "stone_0"), 0, 0.2f, "Image/Animation/stone", 4).SetActive(false);

            // Bulldozer: two stones to push (a trigger box each), the pit the first drops in, the helicopter with its hook `stone`.
            Level<BulldozerScenarios>("bulldozer", (root, b) =>
            {
                b.stone1 = Pushed(Thing(root, 1, "stone1", -2, -2.8f, -2.5f));
                b.pit1 = Thing(root, 1, "pit1", 5, -3.7f, 0);
                b.stone2 = Pushed(Thing(root, 2, "stone2", -3, -2.8f, -2.5f));
                b.aircraft = Thing(root, 2, "aircraft", 5, 2, 0);
                Kit.Obj("stone", b.aircraft, 0, -1.3f);
            });

            // Concrete: the water tower and the cement silo with their particles; a house in parts 2 and 3, each with its
            // finished inner house (`1`, `2`) and rising smoke, and the part's hidden chute `j` with its clay burst.
            Level<ConcreteScenarios>("concrete", (root, c) =>
            {
                c.water = Thing(root, 1, "water", -4, 1, 2, -2);
                Fx("DropWater", c.water, 0, -1.5f);
                c.cement = Thing(root, 1, "cement", 4, 1, 2, -2);
                Fx("AxeBurstClay", c.cement, 0, -1.5f);
                foreach (var n in new[] { 2, 3 })
                {
                    var house = Thing(root, n, "house" + n, 3, 0.5f, -1, -4);
                    Sp("SmokeSmall", Sp((n - 1).ToString(), house, 0, 0).transform, 0, -1, false);
                    Fx("AxeBurstClay", Sp("j", house.parent, 1.2f, 0.5f, false).transform, 0.5f, 0, false);
                    c.GetType().GetField("house" + n).SetValue(c, house);
                }
            });

            // Driller: a stone in each part, its gem `baoshi` hidden inside.
            Level<DrillerScenarios>("driller", (root, d) => Stones(root, d, -2.6f, -1, -4, (stone, n) =>
                Sp("baoshi", stone, 0, 0.2f).GetComponent<SpriteRenderer>().enabled = false));

            // Dumper: the belt (animator off, wheels `lunzi1..3` turning on DOPlay, its `End`, four stones on it) above the
            // truck's stop; the pit with four hidden stones, the truck's back over it when stopped.
            Level<DumperScenarios>("dumper", (root, d) =>
            {
                d.belt1 = Thing(root, 1, "belt1", -2, 0.5f, 5.8f, 2);
                Kit.Add<Animator>(d.belt1.gameObject, a => { a.runtimeAnimatorController = new RuntimeAnimatorController(Drive.Clip("belt", 1, true)); a.enabled = false; });
                for (int i = 1; i <= 3; i++)
                    Kit.Add<DOTweenAnimation>(Sp("lunzi" + i, d.belt1, -1.5f + 1.5f * i, -0.4f), a =>
                    {
                        a.animationType = DOTweenAnimation.AnimationType.LocalRotate;
                        a.endValueV3 = new Vector3(0, 0, -360);
                        a.optionalRotationMode = RotateMode.FastBeyond360;
                        a.loops = -1;
                        a.autoPlay = false;
                    });
                Kit.Obj("End", d.belt1, 3, 0);
                d.pit2 = Thing(root, 2, "pit2", 2, -3.7f, 4, 0);
                for (int i = 1; i <= 4; i++)
                {
                    Sp("stone_" + i, d.belt1, -1.2f + 0.6f * i, 0.3f);
                    Sp("stone_" + i, d.pit2, -1 + 0.4f * i, 0.2f).GetComponent<SpriteRenderer>().enabled = false;
                }
            });

            // Excavator: a stone in each part; each part's chest `chest_1` hidden, the second part's coin `gold_1` too.
            Level<ExcavatorScenarios>("excavator", (root, e) => Stones(root, e, -2.6f, -1.5f, -4.5f, (stone, n) =>
            {
                Sp("chest_1", stone.parent, 4, 0, false);
                if (n < 2) return;
                var coin = Kit.SpriteObj("gold_1", stone.parent, 4, 1, "Prefabs/Coin/gold_1", 20);
                Kit.Add<Animator>(coin, a => a.runtimeAnimatorController = new RuntimeAnimatorController(Drive.Clip("gold", 0.5f, true)));
                coin.SetActive(false);
            }));

            // Wrecking: a stone in each part and its dust burst `burst1`, `burst2`.
            Level<WreckingScenarios>("wrecking", (root, w) => Stones(root, w, -2.2f, -2, -5, (stone, n) =>
                w.GetType().GetField("burst" + n).SetValue(w, Fx("burst" + n, stone.parent, 2, -2.2f).transform)));
        }

        /// <summary>Fills the level's seam: its scenario on the root, pointed at the drive, then the level's things.</summary>
        static void Level<T>(string truck, Action<Transform, T> build) where T : TruckScenarios =>
            Drive.LevelStops[truck] = (root, drive) =>
            {
                art = "Image/WorkScene/" + truck + "/";
                build(root, Kit.Add<T>(root.gameObject, s => s.driveScene = drive));
            };

        /// <summary>A thing the truck works on, in part `part` of the level; its `Pos` and `Pos1` triggers at truck
        /// height, pos and pos1 to its right (NaN: none).</summary>
        static Transform Thing(Transform root, int part, string name, float x, float y, float pos = N, float pos1 = N, string sprite = null)
        {
            var t = Kit.SpriteObj(name, root.Find(part.ToString()), x, y, art + (sprite ?? name), 2).transform;
            if (!float.IsNaN(pos)) Drive.Trig("Pos", t, pos, Drive.TruckY - y);
            if (!float.IsNaN(pos1)) Drive.Trig("Pos1", t, pos1, Drive.TruckY - y);
            return t;
        }

        /// <summary>`stone1` in part 1 and `stone2` in part 2, at x 2, on the script's fields; dress adds to each.</summary>
        static void Stones(Transform root, TruckScenarios script, float y, float pos, float pos1, Action<Transform, int> dress)
        {
            for (int n = 1; n <= 2; n++)
            {
                var stone = Thing(root, n, "stone" + n, 2, y, pos, pos1, "stone_1");
                script.GetType().GetField("stone" + n).SetValue(script, stone);
                dress(stone, n);
            }
        }

        /// <summary>A stone the truck pushes: a trigger box with a TriggerEvent.</summary>
        static Transform Pushed(Transform stone)
        {
            Kit.Add<PolygonCollider2D>(stone.gameObject, c => { c.size = new Vector2(0.8f, 0.8f); c.isTrigger = true; });
            Kit.Add<TriggerEvent>(stone.gameObject);
            return stone;
        }

        static GameObject Sp(string name, Transform parent, float x, float y, bool active = true)
        {
            var go = Kit.SpriteObj(name, parent, x, y, art + name, 3);
            go.SetActive(active);
            return go;
        }

        static Particle2DSystem Fx(string name, Transform parent, float x, float y, bool active = true)
        {
            var go = Kit.Obj(name, parent, x, y);
            go.SetActive(active);
            return Kit.Add<Particle2DSystem>(go);
        }
    }
}
