// Stand-in for the Unity engine's 2D physics, written for this project: bodies move by their velocity
// (no gravity, no collision response); a collider is the world-space box of its size and offset through
// its transform; each step sends trigger and collision enter, stay and exit messages; a zero-length
// raycast is a point test.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;
        // A force acts over one physics step.
        public void AddForce(Vector2 force) => velocity += force / mass * Time.deltaTime;
    }

    public class WheelJoint2D : Behaviour
    {
        public bool useMotor;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal static readonly List<Collider2D> all = new List<Collider2D>();
        internal override void OnAdded() => all.Add(this);
        internal override void OnRemoved() => all.Remove(this);
        internal virtual Vector2 Size => Vector2.one;
        public Rigidbody2D attachedRigidbody => gameObject.GetComponentInParent<Rigidbody2D>();
        internal bool Live => !destroyed && enabled && gameObject.activeInHierarchy;

        internal Vector2[] Corners()
        {
            var h = Size / 2;
            return new[] { new Vector2(-h.x, -h.y), new Vector2(h.x, -h.y), new Vector2(h.x, h.y), new Vector2(-h.x, h.y) }
                .Select(c => (Vector2)transform.TransformPoint(offset + c)).ToArray();
        }
        public Bounds bounds
        {
            get
            {
                var cs = Corners();
                float x0 = cs.Min(c => c.x), x1 = cs.Max(c => c.x), y0 = cs.Min(c => c.y), y1 = cs.Max(c => c.y);
                return new Bounds(new Vector3((x0 + x1) / 2, (y0 + y1) / 2, transform.position.z), new Vector3(x1 - x0, y1 - y0, 0));
            }
        }
        public bool OverlapPoint(Vector2 p)
        {
            var cs = Corners();
            bool sign = false, first = true;
            for (int i = 0; i < 4; i++)
            {
                var a = cs[i]; var b = cs[(i + 1) % 4];
                float cross = (b.x - a.x) * (p.y - a.y) - (b.y - a.y) * (p.x - a.x);
                if (Math.Abs(cross) < 1e-7f) continue;
                if (first) { sign = cross > 0; first = false; }
                else if (sign != cross > 0) return false;
            }
            return !first || Vector2.Distance(cs[0], p) < 1e-5f;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    /// <summary>Taken as the box of its size, as the host sets it.</summary>
    public class PolygonCollider2D : Collider2D
    {
        /// <summary>
        /// Unity's PolygonCollider2D has no size field and takes its shape from its points.
        /// </summary>
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }


    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public string name => collider.name;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider?.transform;
        public Rigidbody2D rigidbody => collider?.attachedRigidbody;
        public static implicit operator bool(RaycastHit2D h) => h.collider != null;
    }

    public struct LayerMask
    {
        public int value;
        static readonly List<string> layers = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
        /// <summary>The layer table: the built-in layers, then each new name takes the next free layer.</summary>
        public static int NameToLayer(string name)
        {
            // A name not in the table is added as a new layer here, and an empty name always adds
            // one. Unity returns -1 for any name that is not a defined layer.
            int i = layers.IndexOf(name);
            if (i >= 0 && name.Length > 0) return i;
            layers.Add(name);
            return layers.Count - 1;
        }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Gravity is zero here, and neither it nor gravityScale is ever applied in Step. Unity's
        /// default is (0, -9.81), and Unity pulls each dynamic body by it.
        /// </summary>
        public static Vector2 gravity = Vector2.zero;
        public static bool queriesHitTriggers = true;
        public const int DefaultRaycastLayers = ~(1 << 2);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, float.PositiveInfinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hit = OverlapPoint(origin, layerMask);
            if (direction == Vector2.zero || distance == 0 || hit != null)
                return hit == null ? default : new RaycastHit2D { collider = hit, point = origin };
            var dir = direction.normalized;
            // An infinite distance searches only 100 units. The walk in 0.01 steps reports the
            // first sample inside a collider, so point and distance can lie up to 0.01 past the
            // edge, and a thinner collider can be missed. Unity casts the whole length and returns
            // the exact contact point.
            float max = float.IsInfinity(distance) ? 100f : distance;
            for (float d = 0.01f; d <= max; d += 0.01f)
            {
                var p = origin + dir * d;
                hit = OverlapPoint(p, layerMask);
                if (hit != null) return new RaycastHit2D { collider = hit, point = p, distance = d };
            }
            return default;
        }
        /// <summary>The collider under a point; where several are, the one made last.</summary>
        public static Collider2D OverlapPoint(Vector2 p, int layerMask = DefaultRaycastLayers)
        {
            for (int i = Collider2D.all.Count - 1; i >= 0; i--)
            {
                var c = Collider2D.all[i];
                if (!c.Live || (layerMask & (1 << c.gameObject.layer)) == 0 || (c.isTrigger && !queriesHitTriggers)) continue;
                if (c.OverlapPoint(p)) return c;
            }
            return null;
        }

        internal static bool Overlaps(Collider2D a, Collider2D b)
        {
            var pa = a.Corners(); var pb = b.Corners();
            return !Separated(pa, pb) && !Separated(pb, pa);
        }
        static bool Separated(Vector2[] p, Vector2[] q)
        {
            for (int i = 0; i < p.Length; i++)
            {
                var e = p[(i + 1) % p.Length] - p[i];
                var n = new Vector2(-e.y, e.x);
                if (n.sqrMagnitude < 1e-12f) continue;
                float pmin = float.MaxValue, pmax = float.MinValue, qmin = float.MaxValue, qmax = float.MinValue;
                foreach (var v in p) { float d = Vector2.Dot(v, n); pmin = Math.Min(pmin, d); pmax = Math.Max(pmax, d); }
                foreach (var v in q) { float d = Vector2.Dot(v, n); qmin = Math.Min(qmin, d); qmax = Math.Max(qmax, d); }
                if (pmax < qmin || qmax < pmin) return true;
            }
            return false;
        }

        internal static void Reset() => touching.Clear();

        internal static void Step()
        {
            float dt = Time.deltaTime;
            foreach (var rb in Object.FindObjectsOfType<Rigidbody2D>())
                if (rb.velocity != Vector2.zero) rb.transform.position += (Vector3)(rb.velocity * dt);

            Collider2D.all.RemoveAll(c => c.destroyed);
            var live = Collider2D.all.Where(c => c.Live).ToList();
            var bodies = live.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    var a = live[i]; var b = live[j];
                    var ra = bodies[a]; var rb = bodies[b];
                    if (ra == null && rb == null || ra == rb) continue;
                    if (Overlaps(a, b)) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                }
            var before = touching;
            touching = now;
            foreach (var p in before.Where(p => !now.Contains(p)).ToList()) Notify(p, "Exit");
            foreach (var p in now) Notify(p, before.Contains(p) ? "Stay" : "Enter");
        }

        static void Notify((Collider2D a, Collider2D b) p, string phase)
        {
            bool trigger = p.a.isTrigger || p.b.isTrigger;
            if (!trigger) phase = "Collision" + phase + "2D"; else phase = "Trigger" + phase + "2D";
            Deliver(p.a, p.b, "On" + phase, trigger);
            Deliver(p.b, p.a, "On" + phase, trigger);
        }
        static void Deliver(Collider2D self, Collider2D other, string message, bool trigger)
        {
            if (self.destroyed || other.destroyed) return;
            object arg = trigger ? (object)other : new Collision2D { collider = other, otherCollider = self };
            Engine.Send(self.gameObject, message, arg, true);
            var body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && !body.destroyed) Engine.Send(body.gameObject, message, arg, true);
        }
    }
}
