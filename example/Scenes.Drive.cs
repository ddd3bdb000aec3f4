using System;
using System.Collections.Generic;
using Bones2D;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// DriveScene: the road of nine default parts with their little stops, every truck's level parts, the
/// start mark, the Canvas with its back button; and the truck prefabs with their skins' mounts. Parts
/// are 16.67 wide and centred on their origin; the truck rides at y -2.5 on road pieces at y -4.
/// </summary>
public static partial class Scenes
{
    static partial void RegisterDrive() => Drive.Register();

    /// <summary>The drive scene's builders, the seam the truck levels fill, and makers they may share.</summary>
    public static class Drive
    {
        // ---- The seam for the truck levels: filled by the level files from RegisterLevels(). ----

        /// <summary>Adds a truck's stops to its level root `LevelParts/&lt;truck&gt;`, whose numbered parts
        /// ("1", "2", ...) are built here as plain road; given the scene's DriveScene for `driveScene` fields.</summary>
        public static readonly Dictionary<string, Action<Transform, DriveScene>> LevelStops = new Dictionary<string, Action<Transform, DriveScene>>();
        /// <summary>A truck's work clips, put in its Armature's controller beside the walk clip and `None`.</summary>
        public static readonly Dictionary<string, Func<AnimationClip[]>> TruckClips = new Dictionary<string, Func<AnimationClip[]>>();
        /// <summary>Adds parts to a truck prefab (given its root), after the base below is built.</summary>
        public static readonly Dictionary<string, Action<Transform>> TruckParts = new Dictionary<string, Action<Transform>>();

        public const float PartWidth = 16.67f, TruckY = -2.5f, RoadY = -4f;

        /// <summary>Each truck's level part count, as DriveScene.InitScenes takes them.</summary>
        static readonly Dictionary<string, int> LevelCounts = new Dictionary<string, int>
        {
            ["bulldozer"] = 2, ["concrete"] = 3, ["crane"] = 2, ["driller"] = 2, ["dumper"] = 2, ["excavator"] = 2,
            ["forklift"] = 2, ["grab"] = 2, ["tower"] = 1, ["wheel"] = 1, ["wrecking"] = 2, ["back"] = 2,
        };

        /// <summary>The driving trucks: lamp mount and top mount under Armature (as Skin finds them), wheel slots.</summary>
        static readonly Dictionary<string, (string lamp, string tun, int wheels)> Trucks = new Dictionary<string, (string, string, int)>
        {
            ["bulldozer"] = ("root/bone/gray_bulldozer_2/1", "root/bone/gray_bulldozer_2/bone1", 0),
            ["dumper"] = ("root/bone/gray_dumper_3/1", "root/bone/gray_dumper_3/2", 3),
            ["excavator"] = ("root/gray_excavator_5/gray_excavator_6/1", "root/gray_excavator_5/gray_excavator_6/gray_excavator_3/2", 0),
            ["forklift"] = ("root/bone/gray_forklift_1/forklift_1/1", "root/bone/gray_forklift_1/2", 2),
            ["concrete"] = ("root/gray_concrete_4/gray_concrete_41/2", "root/gray_concrete_4/gray_concrete_41/1", 3),
            ["grab"] = ("root/gray_grab_4/gray_grab_1/1", "root/gray_grab_4/gray_grab_1/2", 2),
            ["wheel"] = ("root/bone/gray_wheel_2/gray_wheel_6/1", "root/bone/gray_wheel_2/2", 2),
            ["wrecking"] = ("root/bone/gray_wrecking_7/1", "root/bone/gray_wrecking_7/2", 0),
            ["back"] = ("root/yellow_back_2/yellow_back_5/yellow_back_4/lamp_1", "root/yellow_back_2/yellow_back_5/tun_a", 2),
            ["crane"] = ("root/crane_3/gray_crane_1/1", "root/crane_3/gray_crane_1/gray_crane_5/gray_crane_11/2", 3),
            ["driller"] = ("root/bone/gray_driller_2/bone1", "root/bone/gray_driller_2/2", 2),
        };

        /// <summary>The road sprites of DefaultPart1..9, one piece each, in order along the part.</summary>
        static readonly string[][] DefaultRoads =
        {
            new[] { "road_1_1" }, new[] { "road_2_1", "road_2_2" }, new[] { "road_3_1", "road_3_2" },
            new[] { "road_4_1" }, new[] { "road_5_1" }, new[] { "road_6_1", "road_6_2" },
            new[] { "road_7_1" }, new[] { "road_8_1", "road_8_2" }, new[] { "road_9_1" },
        };

        public static readonly string[] Lamps = { "lamp_a", "lamp_b", "lamp_c" };
        public static readonly string[] Tuns = { "tun_a", "tun_b", "tun_c" };

        internal static void Register()
        {
            Host.RegisterScene("DriveScene", BuildDrive);
            foreach (var t in Trucks.Keys) Host.RegisterPrefab("Animation/" + t + "/" + t, () => BuildTruck(t));
            foreach (var lamp in Lamps) Host.RegisterPrefab("Prefabs/Lamp/" + lamp, () => Kit.SpriteObj(lamp, null, 0, 0, "Image/Lamp/" + lamp, 5));
            foreach (var tun in Tuns)
            {
                Host.RegisterPrefab("Prefabs/" + tun, () =>
                {
                    var top = Kit.SpriteObj(tun, null, 0, 0, "Image/Tun/" + tun, 5);
                    Kit.Add<Particle2DSystem>(Kit.Obj("smokeLittle", top.transform, 0, 0.3f));
                });
            }
            Host.RegisterPrefab("Prefabs/Coin/coin1", () => Kit.SpriteObj("coin1", null, 0, 0, "Prefabs/Coin/gold_1", 20));
        }

        // ---- makers that the level files may use too ----

        public static AnimationClip Clip(string name, float length = 1f, bool loop = false) => new AnimationClip { name = name, length = length, isLooping = loop };

        /// <summary>A box with a TriggerEvent (a trigger unless solid), at truck height by default.</summary>
        public static Transform Trig(string name, Transform parent, float x, float y = TruckY, float w = 1, float h = 3, bool trigger = true, string sprite = null)
        {
            var go = sprite == null ? Kit.Obj(name, parent, x, y) : Kit.SpriteObj(name, parent, x, y, sprite, 3);
            Kit.Box(go, w, h, trigger);
            Kit.Add<TriggerEvent>(go);
            return go.transform;
        }

        /// <summary>An armature with its Animator playing these clips.</summary>
        public static Armature Arm(string name, Transform parent, float x, float y, params AnimationClip[] clips)
        {
            var go = Kit.SpriteObj(name, parent, x, y, "Image/DefaultParts/" + name, 2);
            Kit.Add<Animator>(go, a => a.runtimeAnimatorController = new RuntimeAnimatorController(clips));
            return Kit.Add<Armature>(go);
        }

        /// <summary>A light body that a script's AddForce sends flying at a few units a second.</summary>
        static Rigidbody2D Flier(GameObject go) => Kit.Add<Rigidbody2D>(go, b => { b.mass = 0.02f; b.gravityScale = 0; });

        /// <summary>A road part: its road pieces (road_shape, a solid box, a TriggerEvent) side by side, and
        /// the hidden boundary walls road_left and road_right.</summary>
        static Transform Part(string name, Transform parent, string folder, params string[] roads)
        {
            var part = Kit.Obj(name, parent).transform;
            float w = PartWidth / roads.Length;
            for (int i = 0; i < roads.Length; i++)
                Trig("road_shape", part, -PartWidth / 2 + w * (i + 0.5f), RoadY, w, 1.2f, false, folder + roads[i]);
            foreach (var side in new[] { -1, 1 })
                Kit.SpriteObj(side < 0 ? "road_left" : "road_right", part, side * PartWidth / 2, TruckY, "Image/DefaultParts/road_boundary").SetActive(false);
            return part;
        }

        static void BuildDrive()
        {
            var canvas = Kit.CameraAndCanvas();
            var root = Kit.Obj("DriveScene");
            var drive = Kit.Add<DriveScene>(root);
            Kit.Btn("btn_back", canvas, 860, 440, drive, "OnBtnBack");

            var defaults = Kit.Obj("DefaultParts", root.transform).transform;
            drive.defaultParts = new List<Transform>();
            for (int i = 0; i < DefaultRoads.Length; i++)
                drive.defaultParts.Add(Part("DefaultPart" + (i + 1), defaults, "Image/DefaultParts/", DefaultRoads[i]));
            DefaultStops(drive.defaultParts, drive, canvas);

            var levels = Kit.Obj("LevelParts", root.transform).transform;
            foreach (var pair in LevelCounts)
            {
                var level = Kit.Obj(pair.Key, levels).transform;
                for (int n = 1; n <= pair.Value; n++)
                    Part(n.ToString(), level, "Image/LevelParts/", pair.Key == "back" ? new[] { "back_1", "back_2" } : new[] { "road_1_1" });
                if (LevelStops.TryGetValue(pair.Key, out var stops)) stops(level, drive);
            }
            drive.playPartRoot = Kit.Obj("playPartRoot", root.transform).transform;
            drive.startPos = Kit.Obj("startPos", root.transform, -5, TruckY).transform;
        }

        /// <summary>The stops of DefaultPart1..9 (p[0]..p[8]), each part's script with the fields it reads.</summary>
        static void DefaultStops(List<Transform> p, DriveScene drive, Transform canvas)
        {
            // 1: three blocks (a solid body and a trigger skin the truck knocks), the block trigger past them.
            var d1 = Kit.Add<DefaultPart1>(p[0].gameObject, d => d.blocks = new List<Transform>());
            for (int i = 0; i < 3; i++)
            {
                var block = Trig("block" + (i + 1), p[0], i * 0.9f, TruckY, 0.8f, 0.8f, true, "Image/DefaultParts/block_" + (i + 1));
                Kit.Add<PolygonCollider2D>(block.gameObject, c => c.size = new Vector2(0.7f, 0.7f));
                Flier(block.gameObject);
                d1.blocks.Add(block);
            }
            d1.blockTrigger = Trig("blockTrigger", p[0], 6, -3, 2, 6);

            // 2: three moles (idle newAnimation_1, pop newAnimation) with their trigger; a road block.
            var d2 = Kit.Add<DefaultPart2>(p[1].gameObject, d => d.armatures = new List<Armature>());
            for (int i = 0; i < 3; i++)
            {
                var mole = Arm("mole" + (i + 1), p[1], -3 + i * 1.2f, -1, Clip("newAnimation_1", 1, true), Clip("newAnimation", 1));
                Kit.Add<AnimationEventUtil>(mole.gameObject);
                d2.armatures.Add(mole);
            }
            d2.yanshuTrigger = Trig("yanshuTrigger", p[1], -4);
            var luzhang = Kit.SpriteObj("luzhang", p[1], 3, TruckY, "Image/DefaultParts/luzhang", 3);
            Kit.Add<PolygonCollider2D>(luzhang, c => c.size = new Vector2(0.6f, 1f));
            Kit.Add<TriggerEvent>(luzhang);
            Flier(luzhang);
            d2.luzhangTrigger = luzhang.transform;

            // 3: the ship trigger and a gold coin on the road.
            var d3 = Kit.Add<DefaultPart3>(p[2].gameObject);
            d3.shipTrigger = Trig("shipTrigger", p[2], -3);
            d3.gold = Coin(p[2], 2);

            // 4: the dove with its trigger, three bubbles.
            var d4 = Kit.Add<DefaultPart4>(p[3].gameObject, d => d.bubbles = new List<Transform>());
            d4.armatureDov = Arm("dove", p[3], -1, 2, Clip("fly", 1, true));
            d4.dovTrigger = Trig("dovTrigger", p[3], -4);
            for (int i = 0; i < 3; i++) d4.bubbles.Add(Trig("bubble" + (i + 1), p[3], 1 + i * 1.5f, -2.2f, 0.8f, 0.8f, true, "Image/DefaultParts/paopao1"));

            // 5: slow at the first trigger, stop at the second; the pavilion (with its arm) and the house take touches.
            var d5 = Kit.Add<DefaultPart5>(p[4].gameObject, d => d.driveScene = drive);
            d5.pavilionBeforeTrigger = Trig("pavilionBeforeTrigger", p[4], -4);
            d5.pavilionTrigger = Trig("pavilionTrigger", p[4], 0);
            var pavilion = Kit.SpriteObj("pavilion", p[4], 2.5f, 0.5f, "Image/DefaultParts/pavilion_1", 2);
            var house = Kit.SpriteObj("house", p[4], 6, 0.5f, "Image/DefaultParts/house", 2);
            foreach (var go in new[] { pavilion, house })
            {
                Kit.Box(go, 2.5f, 3, true);
                Kit.Add<SpriteTouch>(go, s => { s.target = d5; s.handler = "OnTouchPavilion"; s.enabled = false; });
            }
            d5.pavilion = pavilion.GetComponent<SpriteRenderer>();
            d5.house = house.transform;
            d5.arm = Kit.Add<DOTweenAnimation>(Kit.SpriteObj("arm", pavilion.transform, -1.2f, -1, "Image/DefaultParts/arm", 3), a =>
            {
                a.animationType = DOTweenAnimation.AnimationType.LocalRotate;
                a.endValueV3 = new Vector3(0, 0, 80);
                a.autoPlay = false;
            });

            // 6: three balloons. 7: the snowman and its trigger. 8: the mud trigger.
            var d6 = Kit.Add<DefaultPart6>(p[5].gameObject, d => d.ballons = new List<Transform>());
            for (int i = 0; i < 3; i++) d6.ballons.Add(Trig("balloon" + (i + 1), p[5], -2 + i * 2, -2, 0.8f, 1.2f, true, "Image/DefaultParts/balloon_" + (i + 1)));
            var d7 = Kit.Add<DefaultPart7>(p[6].gameObject);
            d7.armatureSnowMan = Arm("snowman", p[6], 2, -1, Clip("newAnimation", 1));
            d7.snowManTrigger = Trig("snowManTrigger", p[6], 0);
            var d8 = Kit.Add<DefaultPart8>(p[7].gameObject, d => d.driveScene = drive);
            d8.mudTrigger = Trig("mudTrigger", p[7], 0);

            // 9 (the end): its triggers meet any body, so they sit above -1.8, where only the truck's top reaches;
            // the gold coin; the three firework places; the Next button, hidden.
            var d9 = Kit.Add<DefaultPart9>(p[8].gameObject, d => d.driveScene = drive);
            d9.beforeEndTrigger = Trig("beforeEndTrigger", p[8], -3, 0, 1, 3.6f);
            d9.endTrigger = Trig("endTrigger", p[8], 3, 0, 1, 3.6f);
            d9.gold = Coin(p[8], 0);
            for (int i = 0; i < 3; i++) Kit.Add<ParticleSystem>(Kit.Obj("firework1", Kit.Obj("ParticlePos" + (i + 1), p[8], -3 + i * 3, 3).transform));
            var next = Kit.Btn("btn_next", canvas, 0, -300, d9, "OnBtnNext", 300, 150);
            next.gameObject.SetActive(false);
            d9.btnNext = next.transform;
        }

        /// <summary>A spinning gold coin on the road that the truck picks up.</summary>
        static Transform Coin(Transform part, float x)
        {
            var coin = Trig("coin", part, x, -2, 0.8f, 0.8f, true, "Prefabs/Coin/gold_1");
            Kit.Add<Animator>(coin.gameObject, a => a.runtimeAnimatorController = new RuntimeAnimatorController(Clip("gold", 0.5f, true)));
            coin.GetComponent<Animator>().Play("gold");
            return coin;
        }

        /// <summary>The truck prefab: root tagged Truck (Skin, a solid box, Rigidbody2D, two WheelJoint2D), the
        /// Armature (walk clip, the level's work clips, an empty None state), its bones down to the lamp and top
        /// mounts, its slots (gray body parts and wheels), and the hidden mud.</summary>
        static void BuildTruck(string t)
        {
            var (lamp, tun, wheels) = Trucks[t];
            var root = Kit.Obj(t);
            root.tag = "Truck";
            Kit.Add<Skin>(root);
            Kit.Box(root, 3, 2);
            Kit.Add<Rigidbody2D>(root, b => b.gravityScale = 5);
            for (int i = 0; i < 2; i++) Kit.Add<WheelJoint2D>(root, j => j.useMotor = true);

            var arm = Kit.Obj("Armature", root.transform);
            var clips = new List<AnimationClip> { Clip(t == "back" ? "gray_walk" : "walk", 1, true) };
            if (TruckClips.TryGetValue(t, out var work)) clips.AddRange(work());
            var controller = new RuntimeAnimatorController(clips.ToArray());
            controller.states["None"] = null;
            Kit.Add<Animator>(arm, a => a.runtimeAnimatorController = controller);
            Kit.Add<Armature>(arm);
            foreach (var path in new[] { lamp, tun }) Bones(arm.transform, path);

            var slots = Kit.Obj("slots", arm.transform).transform;
            for (int n = 1; n <= 3; n++) Slot("slot" + n, slots, n - 2, 0, t + "85_gray_" + n);
            for (int n = 0; n < wheels; n++) Slot("wheel_" + (char)('a' + n), slots, -1 + n, -0.8f, t + "85_wheel");
            Kit.SpriteObj("mud", root.transform, 0, -0.3f, "Image/Animation/mud", 6).GetComponent<SpriteRenderer>().enabled = false;
            if (TruckParts.TryGetValue(t, out var parts)) parts(root.transform);
        }

        /// <summary>Finds or makes each bone along path under parent; returns the last.</summary>
        public static Transform Bones(Transform parent, string path)
        {
            foreach (var bone in path.Split('/')) parent = parent.Find(bone) ?? Kit.Obj(bone, parent, 0.1f, 0.1f).transform;
            return parent;
        }

        /// <summary>A Slot with the one sprite it shows.</summary>
        public static Transform Slot(string name, Transform slots, float x, float y, string sprite)
        {
            var slot = Kit.Obj(name, slots, x, y);
            Kit.Add<Slot>(slot);
            Kit.SpriteObj(sprite, slot.transform, 0, 0, "Image/Animation/" + sprite, 4);
            return slot.transform;
        }
    }
}
