// Stand-in for the Unity engine's player loop, written for this project: messages by name, activation,
// Start, coroutines, destroys at the end of the frame, scene loads, and the cloning behind
// Instantiate. One frame is one fixed step of 0.02 s.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Runs the engine's frame loop in plain C#. Activation calls Awake and OnEnable, and each
    /// Frame runs Start, FixedUpdate, physics, input events, Update, coroutines, tweens, animators
    /// and LateUpdate. It then advances Time.time, performs the destroys queued during the frame,
    /// and loads any pending scene. Cloner copies a GameObject hierarchy for Instantiate and points
    /// references inside it at the copies.
    /// </summary>
    public class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waiting;
        internal float resumeAt;
        internal bool stopped, done;
    }
    public class YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float s) { seconds = s; } }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public static class Time
    {
        public const float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        /// <summary>
        /// Unity measures deltaTime from the real length of the last frame and lets fixedDeltaTime
        /// be set; here both are fixed at 0.02 s, so each Frame advances Time.time by exactly 0.02.
        /// </summary>
        public static float deltaTime => fixedDeltaTime;
    }

    internal static class Engine
    {
        internal static readonly List<GameObject> liveObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroys = new List<Object>();
        internal static int buildingAsset, deferring;
        internal static string pendingScene;
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static string activeScene = "";
        internal static event Action animatorStep;

        // ---- messages ----
        static readonly Dictionary<(Type, string), MethodInfo> methodCache = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type t, string name)
        {
            if (methodCache.TryGetValue((t, name), out var m)) return m;
            for (var k = t; k != null && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            methodCache[(t, name)] = m;
            return m;
        }
        internal static object Call(Component c, string name, object arg)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return null;
            object r;
            try { r = m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { arg }); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
            if (r is IEnumerator en && c is MonoBehaviour mb && m.ReturnType == typeof(IEnumerator) && (name == "Start" || name.StartsWith("On"))) { StartCoroutine(mb, en); return null; }
            return r;
        }
        // Sends to each script on the object; physics messages reach disabled behaviours too.
        internal static void Send(GameObject go, string name, object arg, bool evenDisabled)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c.destroyed || !(c is MonoBehaviour mb)) continue;
                if (!evenDisabled && !mb.enabled) continue;
                Call(c, name, arg);
            }
        }

        // ---- activation ----
        internal static void Activate(GameObject root)
        {
            if (deferring > 0 || root.isAsset) return;
            foreach (var go in Subtree(root))
            {
                if (!go.activeInHierarchy) continue;
                foreach (var c in go.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake", null); }
                    if (mb.enabled && !mb.enabledState && !mb.destroyed && go.activeInHierarchy) Enable(mb);
                }
            }
        }
        internal static void Enable(MonoBehaviour mb) { mb.enabledState = true; Call(mb, "OnEnable", null); }
        internal static void Disable(MonoBehaviour mb) { mb.enabledState = false; Call(mb, "OnDisable", null); }
        internal static void Deactivate(GameObject root)
        {
            foreach (var go in Subtree(root))
                foreach (var c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabledState)
                    {
                        Disable(mb);
                        foreach (var co in coroutines) if (co.owner == mb) co.stopped = true;
                    }
        }
        internal static IEnumerable<GameObject> Subtree(GameObject root)
        {
            yield return root;
            foreach (var c in root.transform.children.ToArray())
                foreach (var g in Subtree(c.gameObject)) yield return g;
        }
        internal static void SetAsset(GameObject root, bool asset)
        {
            foreach (var go in Subtree(root))
            {
                go.isAsset = asset;
                if (asset) liveObjects.Remove(go); else if (!liveObjects.Contains(go)) liveObjects.Add(go);
            }
        }

        // ---- destroy ----
        internal static void QueueDestroy(Object o) { if (!(o is null)) destroys.Add(o); }
        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            if (o is GameObject go)
            {
                if (go.activeInHierarchy) Deactivate(go);
                foreach (var g in Subtree(go).ToList())
                {
                    foreach (var c in g.components.ToArray()) DestroyComponent(c);
                    g.destroyed = true;
                    liveObjects.Remove(g);
                }
                go.transform.parentRef?.children.Remove(go.transform);
            }
            else if (o is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject); return; }
                if (c is MonoBehaviour mb && mb.enabledState) Disable(mb);
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else o.destroyed = true;
        }
        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                if (mb.awoken) Call(mb, "OnDestroy", null);
                behaviours.Remove(mb);
                foreach (var co in coroutines) if (co.owner == mb) co.stopped = true;
            }
            c.OnRemoved();
            c.destroyed = true;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void Advance(Coroutine co)
        {
            while (true)
            {
                if (co.stopped || co.owner.destroyed) { co.done = true; return; }
                if (co.stack.Count == 0) { co.done = true; return; }
                var top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (!more) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
        }
        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds _: return Time.time >= co.resumeAt - 1e-4f;
                case Coroutine other: return other.done;
                case CustomYieldInstruction c: return !c.keepWaiting;
                default: return true;
            }
        }
        static void RunCoroutines()
        {
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.stopped || co.owner.destroyed || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (Ready(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        // ---- frame ----
        static void Each(string message)
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && mb.started && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, message, null);
        }
        static void RunStarts()
        {
            foreach (var mb in behaviours.ToArray())
                if (!mb.destroyed && !mb.started && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.started = true;
                    Call(mb, "Start", null);
                }
        }
        internal static void Frame()
        {
            Input.BeginFrame();
            RunStarts();
            // Each Frame runs exactly one FixedUpdate pass before Update; Unity runs as many fixed
            // steps as elapsed time calls for, which can be none or several in one frame.
            Each("FixedUpdate");
            Physics2D.Step();
            Canvas.FollowCamera();
            EventSystems.EventSystem.Step();
            RunStarts();
            Each("Update");
            RunCoroutines();
            DG.Tweening.TweenManager.Update(Time.deltaTime);
            animatorStep?.Invoke();
            Each("LateUpdate");
            Canvas.FollowCamera();
            Time.time += Time.deltaTime;
            var due = destroys.ToArray();
            destroys.RemoveRange(0, due.Length);
            foreach (var d in due) DestroyNow(d);
            if (pendingScene != null) LoadNow();
        }

        // ---- scenes ----
        internal static void LoadNow()
        {
            var name = pendingScene;
            pendingScene = null;
            foreach (var go in liveObjects.Where(g => g.transform.parentRef == null && !g.keep).ToList()) DestroyNow(go);
            destroys.RemoveAll(d => d.destroyed);
            if (!sceneBuilders.TryGetValue(name, out var build)) { Debug.LogError("Scene '" + name + "' couldn't be loaded"); return; }
            activeScene = name;
            if (Host.Echo) Console.WriteLine("[scene] " + name);
            deferring++;
            try { build(); } finally { deferring--; }
            Canvas.FollowCamera();
            foreach (var go in liveObjects.Where(g => g.transform.parentRef == null).ToList()) Activate(go);
        }

        internal static void Reset()
        {
            // Until none is left: an OnDestroy may make an object (e.g. AudioPlayer.Instance) while the rest go.
            for (List<GameObject> roots; (roots = liveObjects.Where(g => g.transform.parentRef == null).ToList()).Count > 0;)
                foreach (var go in roots) DestroyNow(go);
            liveObjects.Clear(); behaviours.Clear(); coroutines.Clear(); destroys.Clear();
            pendingScene = null; activeScene = "";
            Time.time = 0;
            DG.Tweening.TweenManager.KillAll();
            Resources.cache.Clear();
            Input.Release();
            Physics2D.Reset();
        }
    }

    // Builds the clone behind Instantiate: the whole hierarchy, every component with its serialized field
    // values, and references that point inside the hierarchy turned to the clones.
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at)
        {
            if (!(original is GameObject) && !(original is Component)) return original;
            var srcGo = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            Engine.deferring++;
            GameObject clone;
            try
            {
                clone = CloneTree(srcGo, map);
                foreach (var pair in map.ToList())
                    if (pair.Key is Component sc && !(sc is Transform)) CopyFields(sc, (Component)pair.Value, map);
                clone.name = srcGo.name + "(Clone)";
                var t = clone.transform;
                if (parent != null)
                {
                    if (worldStays) { t.parentRef = null; t.localPos = srcGo.transform.position; t.localRot = srcGo.transform.rotation; t.localScl = srcGo.transform.lossyScale; t.SetParent(parent, true); }
                    else { t.parentRef = parent; parent.children.Add(t); }
                }
                if (at != null) { t.position = at.Value.pos; t.rotation = at.Value.rot; }
                if (parent == null || !parent.gameObject.isAsset) Engine.SetAsset(clone, false);
            }
            finally { Engine.deferring--; }
            Engine.Activate(clone);
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            Engine.buildingAsset++;
            GameObject go;
            try { go = new GameObject(src.name); }
            finally { Engine.buildingAsset--; }
            go.tag = src.tag; go.layer = src.layer;
            if (!src.activeSelf) go.SetActive(false);
            if (src.transform is RectTransform srt)
            {
                var rt = go.AddComponent<RectTransform>();
                rt.anchorMin = srt.anchorMin; rt.anchorMax = srt.anchorMax; rt.pivot = srt.pivot; rt.sizeDelta = srt.sizeDelta;
            }
            var t = go.transform;
            t.localPos = src.transform.localPos; t.localRot = src.transform.localRot; t.localScl = src.transform.localScl;
            map[src] = go; map[src.transform] = t;
            foreach (var c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType());
                nc.gameObjectRef = go;
                go.components.Add(nc);
                nc.OnAdded();
                if (nc is MonoBehaviour mb) Engine.behaviours.Add(mb);
                if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
                map[c] = nc;
            }
            foreach (var child in src.transform.children)
            {
                var cc = CloneTree(child.gameObject, map);
                cc.transform.parentRef = t;
                t.children.Add(cc.transform);
            }
            return go;
        }

        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out var fs)) return fs;
            var list = new List<FieldInfo>();
            bool engineType;
            for (var k = type; k != null && k != typeof(Component) && k != typeof(Behaviour) && k != typeof(MonoBehaviour); k = k.BaseType)
            {
                engineType = k.Assembly == typeof(Object).Assembly;
                foreach (var f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) list.Add(f);
                }
            }
            return fieldCache[type] = list.ToArray();
        }

        static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
            if (dst is ICloneHook hook) hook.AfterClone(src, map);
        }
        internal static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                case string _: return v;
                case Array arr:
                    var na = (Array)arr.Clone();
                    for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(arr.GetValue(i), map), i);
                    return na;
                case IList list when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var nl = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in list) nl.Add(CopyValue(x, map));
                    return nl;
                case Events.UnityEventBase ev: return ev.CloneWith(map);
                // Objects of other classes go over by reference, so the original and the clone
                // share one instance; Unity instead gives the clone its own copy of a
                // [Serializable] class field and does not copy types it cannot serialize, such as
                // Dictionary.
                default: return v;
            }
        }
    }

    internal interface ICloneHook { void AfterClone(Component src, Dictionary<Object, Object> map); }
}
