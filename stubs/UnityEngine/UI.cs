// Stand-in for the Unity engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems),
// written for this project: graphics keep state only; the event system finds the topmost active UI
// object under the single pointer, clicks Buttons on release and hands drags to drag handlers.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 a);
    public delegate void UnityAction<T0, T1>(T0 a, T1 b);
    public delegate void UnityAction<T0, T1, T2>(T0 a, T1 b, T2 c);

    public abstract class UnityEventBase
    {
        internal List<(Object target, string method, object argument)> persistent = new List<(Object, string, object)>();
        /// <summary>For the host's scene builders: a call saved with the scene, as the editor wires one;
        /// Instantiate points its target at the clone.</summary>
        public void AddPersistentListener(Object target, string method, object argument = null) => persistent.Add((target, method, argument));
        internal UnityEventBase CloneWith(Dictionary<Object, Object> map)
        {
            var c = (UnityEventBase)Activator.CreateInstance(GetType());
            c.persistent = persistent.Select(p => ((Object)Cloner.CopyValue(p.target, map), p.method, Cloner.CopyValue(p.argument, map))).ToList();
            return c;
        }
        protected void InvokePersistent(object[] args)
        {
            foreach (var (target, method, argument) in persistent.ToArray())
            {
                if (target == null) continue;
                var m = Engine.Find(target.GetType(), method);
                if (m == null) continue;
                m.Invoke(target, m.GetParameters().Length == 0 ? null : argument != null ? new[] { argument } : args);
            }
        }
    }

    public class UnityEvent : UnityEventBase
    {
        event UnityAction calls;
        public void AddListener(UnityAction a) => calls += a;
        public void RemoveListener(UnityAction a) => calls -= a;
        public void RemoveAllListeners() => calls = null;
        public void Invoke() { InvokePersistent(new object[0]); calls?.Invoke(); }
    }
    public class UnityEvent<T0> : UnityEventBase
    {
        event UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> a) => calls += a;
        public void RemoveListener(UnityAction<T0> a) => calls -= a;
        public void RemoveAllListeners() => calls = null;
        public void Invoke(T0 a) { InvokePersistent(new object[] { a }); calls?.Invoke(a); }
    }
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        event UnityAction<T0, T1> calls;
        public void AddListener(UnityAction<T0, T1> a) => calls += a;
        public void RemoveListener(UnityAction<T0, T1> a) => calls -= a;
        public void RemoveAllListeners() => calls = null;
        public void Invoke(T0 a, T1 b) { InvokePersistent(new object[] { a, b }); calls?.Invoke(a, b); }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler { void OnPointerClick(PointerEventData e); }
    public interface IBeginDragHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler { void OnEndDrag(PointerEventData e); }

    public class PointerEventData
    {
        public Vector2 position, pressPosition, delta;
        public GameObject pointerPress, pointerDrag;
        public bool dragging, eligibleForClick;
    }

    public class UIBehaviour : MonoBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        const float DragThreshold = 10;
        static EventSystem instance;
        public static EventSystem current
        {
            get
            {
                // An EventSystem is created when none exists, where Unity's EventSystem.current
                // stays null until one is enabled in the scene.
                if (instance == null) instance = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return instance;
            }
        }
        public bool IsPointerOverGameObject() => UI.Graphic.Topmost(Input.mousePosition) != null;

        static PointerEventData data;

        // The nearest object, from go up through its parents, with an enabled handler of that kind.
        static GameObject HandlerObject<T>(GameObject go) where T : class
        {
            for (var t = go?.transform; t != null; t = t.parent)
                if (t.gameObject.components.Any(c => c is T && (!(c is Behaviour b) || b.isActiveAndEnabled))) return t.gameObject;
            return null;
        }
        static void Each<T>(GameObject go, Action<T> act)
        {
            if (go == null) return;
            foreach (var c in go.components.ToArray())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) act(h);
        }

        // One step of the pointer over the UI, run each frame before Update. A drag that begins on another
        // object than the one pressed cancels the click, as a Button inside a scrolled list does.
        internal static void Step()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                var pressed = UI.Graphic.Topmost(pos)?.gameObject;
                data = pressed == null ? null : new PointerEventData
                {
                    position = pos, pressPosition = pos, eligibleForClick = true,
                    pointerPress = HandlerObject<IPointerClickHandler>(pressed), pointerDrag = HandlerObject<IDragHandler>(pressed)
                };
                return;
            }
            if (data == null) return;
            data.delta = pos - data.position;
            data.position = pos;
            if (Input.GetMouseButton(0))
            {
                if (data.pointerDrag == null) return;
                if (!data.dragging && (pos - data.pressPosition).magnitude >= DragThreshold)
                {
                    data.dragging = true;
                    Each<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    if (data.pointerPress != data.pointerDrag) data.eligibleForClick = false;
                }
                if (data.dragging && data.delta != Vector2.zero) Each<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                return;
            }
            if (Input.GetMouseButtonUp(0))
            {
                var clickTarget = HandlerObject<IPointerClickHandler>(UI.Graphic.Topmost(pos)?.gameObject);
                if (data.eligibleForClick && clickTarget != null && clickTarget == data.pointerPress)
                    Each<IPointerClickHandler>(clickTarget, h => h.OnPointerClick(data));
                if (data.dragging) Each<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                data = null;
            }
        }
    }
}

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
    }

    public class Canvas : Behaviour
    {
        public int sortingOrder;

        // A canvas stays in front of the main camera, its 1080 pixels spanning the view.
        internal static void FollowCamera()
        {
            var cam = Camera.main;
            if (cam == null) return;
            foreach (var go in Engine.liveObjects.ToArray())
            {
                var c = go.GetComponent<Canvas>();
                if (c == null || go.transform.parent != null) continue;
                var p = cam.transform.position;
                go.transform.position = new Vector3(p.x, p.y, p.z + 10);
                float s = 2 * cam.orthographicSize / Screen.height;
                go.transform.localScale = new Vector3(s, s, s);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }

        // Pointer hits are tested against each graphic's world rectangle; the last drawn (later in the
        // hierarchy, higher Canvas sortingOrder) is the topmost.
        internal static Graphic Topmost(Vector2 screen)
        {
            var cam = Camera.main;
            Vector2 world = cam != null ? (Vector2)cam.ScreenToWorldPoint(screen) : screen;
            Graphic best = null;
            (int, int) bestKey = (int.MinValue, int.MinValue);
            int order = 0;
            foreach (var root in Engine.liveObjects.Where(g => g.transform.parent == null && g.activeInHierarchy).ToList())
                foreach (var go in Engine.Subtree(root))
                {
                    order++;
                    if (!go.activeInHierarchy) continue;
                    var g = go.GetComponent<Graphic>();
                    if (g == null || !g.enabled || !g.raycastTarget || !(go.transform is RectTransform rt)) continue;
                    if (!Contains(rt, world)) continue;
                    var canvas = go.GetComponentInParent<Canvas>();
                    var key = (canvas != null ? canvas.sortingOrder : 0, order);
                    if (key.CompareTo(bestKey) > 0) { best = g; bestKey = key; }
                }
            return best;
        }
        internal static bool Contains(RectTransform rt, Vector2 world)
        {
            var r = rt.rect;
            var p = rt.InverseTransformPoint(world);
            return p.x >= r.xMin && p.x <= r.xMax && p.y >= r.yMin && p.y <= r.yMax;
        }
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : Graphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public class Text : Graphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Button : UIBehaviour, IPointerClickHandler
    {
        public Graphic targetGraphic;
        public Image image => targetGraphic as Image ?? GetComponent<Image>();
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// onClick is invoked on every click here; Unity's Button first checks that it is active
        /// and interactable and that the left button was used.
        /// </summary>
        public void OnPointerClick(PointerEventData e) => onClick.Invoke();
    }

    /// <summary>Drags move the content along the allowed axes; no inertia or elastic edges.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public bool horizontal = true, vertical = true;
        public void OnBeginDrag(PointerEventData e) { }
        public void OnEndDrag(PointerEventData e) { }
        public void OnDrag(PointerEventData e)
        {
            if (content == null || content.parent == null) return;
            var cam = Camera.main;
            var w0 = cam.ScreenToWorldPoint(e.position - e.delta);
            var w1 = cam.ScreenToWorldPoint(e.position);
            var d = content.parent.InverseTransformPoint(w1) - content.parent.InverseTransformPoint(w0);
            var p = content.anchoredPosition;
            if (horizontal) p.x += d.x;
            if (vertical) p.y += d.y;
            content.anchoredPosition = p;
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    /// <summary>Places the active children in cells, left to right and top to bottom, each frame.</summary>
    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
        void LateUpdate() => Layout();
        internal void Layout()
        {
            var rt = transform as RectTransform;
            if (rt == null) return;
            var r = rt.rect;
            // FixedRowCount is handled like Flexible here, while Unity derives the column count
            // from the fixed row count.
            int cols = constraint == Constraint.FixedColumnCount ? constraintCount
                : Math.Max(1, (int)((r.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (Transform c in transform)
            {
                if (!c.gameObject.activeSelf) continue;
                int col = i % cols, row = i / cols;
                // Only positions are set here; Unity's GridLayoutGroup also sizes each child to
                // cellSize and honours its start corner and child alignment.
                c.localPosition = new Vector3(r.xMin + padding.left + col * (cellSize.x + spacing.x) + cellSize.x / 2,
                    r.yMax - padding.top - row * (cellSize.y + spacing.y) - cellSize.y / 2, c.localPosition.z);
                i++;
            }
        }
    }
}
