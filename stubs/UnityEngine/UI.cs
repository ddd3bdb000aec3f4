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
        public int GetPersistentEventCount() => persistent.Count;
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
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData e); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData e); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData e); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData e); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData e); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData e); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData e); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData e); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData e); }

    public class BaseEventData { }
    public class PointerEventData : BaseEventData
    {
        public Vector2 position, pressPosition, delta;
        public GameObject pointerPress, pointerDrag, pointerEnter;
        public bool dragging, eligibleForClick;
        public InputButton button => InputButton.Left;
        public int pointerId => -1;
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem es) { }
    }

    public class UIBehaviour : MonoBehaviour
    {
        public bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        public int pixelDragThreshold = 10;
        static EventSystem instance;
        public static EventSystem current
        {
            get
            {
                if (instance == null) instance = Object.FindObjectOfType<EventSystem>() ?? new GameObject("EventSystem").AddComponent<EventSystem>();
                return instance;
            }
        }
        public bool IsPointerOverGameObject() => UI.Graphic.Topmost(Input.mousePosition) != null;
        public bool IsPointerOverGameObject(int id) => IsPointerOverGameObject();

        static PointerEventData data;
        static GameObject pressTarget;

        static T Handler<T>(GameObject go) where T : class
        {
            for (var t = go?.transform; t != null; t = t.parent)
                foreach (var c in t.gameObject.components)
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) return t.gameObject.GetComponents<T>().Length > 0 ? h : null;
            return null;
        }
        static void Each<T>(GameObject go, Action<T> act)
        {
            if (go == null) return;
            foreach (var c in go.components.ToArray())
                if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) act(h);
        }
        static GameObject HandlerObject<T>(GameObject go) where T : class => (Handler<T>(go) as Component)?.gameObject;

        // One step of the pointer over the UI, run each frame before Update.
        internal static void Step()
        {
            Vector2 pos = Input.mousePosition;
            if (Input.GetMouseButtonDown(0))
            {
                var hit = UI.Graphic.Topmost(pos);
                data = new PointerEventData(null) { position = pos, pressPosition = pos, eligibleForClick = true };
                pressTarget = hit?.gameObject;
                if (pressTarget == null) return;
                data.pointerPress = HandlerObject<IPointerDownHandler>(pressTarget) ?? HandlerObject<IPointerClickHandler>(pressTarget);
                Each<IPointerDownHandler>(HandlerObject<IPointerDownHandler>(pressTarget), h => h.OnPointerDown(data));
                data.pointerDrag = HandlerObject<IDragHandler>(pressTarget);
                Each<IInitializePotentialDragHandler>(data.pointerDrag, h => h.OnInitializePotentialDrag(data));
                return;
            }
            if (data == null || pressTarget == null) return;
            data.delta = pos - data.position;
            data.position = pos;
            if (Input.GetMouseButton(0))
            {
                if (data.pointerDrag == null) return;
                if (!data.dragging && (pos - data.pressPosition).magnitude >= current.pixelDragThreshold)
                {
                    data.dragging = true;
                    Each<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
                    if (data.pointerPress != data.pointerDrag)
                    {
                        Each<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                        data.eligibleForClick = false;
                        data.pointerPress = null;
                    }
                }
                if (data.dragging && data.delta != Vector2.zero) Each<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
                return;
            }
            if (Input.GetMouseButtonUp(0))
            {
                Each<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
                var over = UI.Graphic.Topmost(pos)?.gameObject;
                var clickTarget = HandlerObject<IPointerClickHandler>(over);
                if (data.eligibleForClick && clickTarget != null && clickTarget == HandlerObject<IPointerClickHandler>(pressTarget))
                    Each<IPointerClickHandler>(clickTarget, h => h.OnPointerClick(data));
                if (data.dragging) Each<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
                data = null;
                pressTarget = null;
            }
        }
    }
}

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }
    public class Canvas : Behaviour
    {
        public int sortingOrder;
        public RenderMode renderMode = RenderMode.ScreenSpaceCamera;
        public Camera worldCamera;
        public bool overrideSorting;

        // A screen-space canvas stays in front of the main camera, its 1080 pixels spanning the view.
        internal static void FollowCamera()
        {
            var cam = Camera.main;
            if (cam == null) return;
            foreach (var go in Engine.liveObjects.ToArray())
            {
                var c = go.GetComponent<Canvas>();
                if (c == null || c.renderMode == RenderMode.WorldSpace || go.transform.parent != null) continue;
                var p = cam.transform.position;
                go.transform.position = new Vector3(p.x, p.y, p.z + 10);
                float s = 2 * cam.orthographicSize / Screen.height;
                go.transform.localScale = new Vector3(s, s, s);
            }
        }
    }
    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true, blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;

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
                    if (go.GetComponentsInParent<CanvasGroup>().Any(c => !c.blocksRaycasts)) continue;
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

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Sprite overrideSprite { get => sprite; set => sprite = value; }
        public Type type;
        public float fillAmount = 1f;
        public bool preserveAspect;
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture;
        public Rect uvRect = new Rect(0, 0, 1, 1);
    }

    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public class Text : MaskableGraphic
    {
        public string text = "";
        public Font font;
        public int fontSize = 14;
        public TextAnchor alignment;
    }

    public class Selectable : UIBehaviour
    {
        public bool interactable = true;
        public Graphic targetGraphic;
        public Image image => targetGraphic as Image ?? GetComponent<Image>();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : Events.UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        public void OnPointerClick(PointerEventData e) { if (interactable) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public bool isOn;
        public class ToggleEvent : Events.UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public void OnPointerClick(PointerEventData e) { if (interactable) { isOn = !isOn; onValueChanged.Invoke(isOn); } }
    }

    public class Mask : UIBehaviour { public bool showMaskGraphic = true; }
    public class RectMask2D : UIBehaviour { }

    /// <summary>Drags move the content along the allowed axes; no inertia or elastic edges.</summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public RectTransform content;
        public RectTransform viewport;
        public bool horizontal = true, vertical = true, inertia;
        public Vector2 velocity;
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
        public void StopMovement() => velocity = Vector2.zero;
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int l, int r, int t, int b) { left = l; right = r; top = t; bottom = b; }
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
            int cols = constraint == Constraint.FixedColumnCount ? constraintCount
                : Math.Max(1, (int)((r.width - padding.left - padding.right + spacing.x) / (cellSize.x + spacing.x)));
            int i = 0;
            foreach (Transform c in transform)
            {
                if (!c.gameObject.activeSelf) continue;
                int col = i % cols, row = i / cols;
                c.localPosition = new Vector3(r.xMin + padding.left + col * (cellSize.x + spacing.x) + cellSize.x / 2,
                    r.yMax - padding.top - row * (cellSize.y + spacing.y) - cellSize.y / 2, c.localPosition.z);
                i++;
            }
        }
    }
    public class HorizontalLayoutGroup : LayoutGroup { public float spacing; }
    public class VerticalLayoutGroup : LayoutGroup { public float spacing; }
    public class ContentSizeFitter : UIBehaviour { }
    public class CanvasScaler : UIBehaviour { public Vector2 referenceResolution = new Vector2(1920, 1080); }
}
