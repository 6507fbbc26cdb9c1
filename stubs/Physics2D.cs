// Stands in for 2D trigger physics (BoxCollider2D, PolygonCollider2D as its bounding box,
// OnTriggerEnter2D), mouse messages (OnMouseOver) and Physics.Raycast against the same colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual Rect Local() { return new Rect(-0.5f, -0.5f, 1f, 1f); }

        // The world-space box around the collider's local box (scale, rotation and parents applied).
        internal Rect World()
        {
            Rect r = Local();
            Affine m = transform.Matrix();
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = m.Point(new Vector3(offset.x + r.x + (i % 2) * r.width, offset.y + r.y + (i / 2) * r.height, 0));
                minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x);
                minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y);
            }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
        internal bool Live { get { return enabledField && !destroyed && !go.asset && go.activeInHierarchy; } }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Rect Local() { return new Rect(-size.x / 2, -size.y / 2, size.x, size.y); }
    }

    public class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };
        internal override Rect Local()
        {
            float minX = float.MaxValue, minY = float.MaxValue, maxX = float.MinValue, maxY = float.MinValue;
            foreach (Vector2 p in points) { minX = Mathf.Min(minX, p.x); maxX = Mathf.Max(maxX, p.x); minY = Mathf.Min(minY, p.y); maxY = Mathf.Max(maxY, p.y); }
            return new Rect(minX, minY, maxX - minX, maxY - minY);
        }
    }

    public static class Physics2D
    {
        internal static readonly HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        // Sends OnTriggerEnter2D to both sides of each pair that starts to overlap this frame.
        internal static void Step()
        {
            var live = Engine.colliders.FindAll(c => c.Live);
            var boxes = live.ConvertAll(c => c.World());
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D a = live[i], b = live[j];
                    // Any two live colliders on different objects count when at least one is a
                    // trigger, with no Rigidbody2D needed. Unity reports trigger contacts only
                    // when one side has a Rigidbody2D.
                    if (a.go == b.go || !(a.isTrigger || b.isTrigger) || !Overlap(boxes[i], boxes[j])) continue;
                    var pair = a.id < b.id ? (a, b) : (b, a);
                    now.Add(pair);
                    if (!touching.Contains(pair)) entered.Add(pair);
                }
            touching.Clear();
            touching.UnionWith(now);
            // Only OnTriggerEnter2D is ever sent. Unity also sends OnTriggerStay2D while a pair
            // keeps overlapping and OnTriggerExit2D when it separates; neither exists here,
            // although touching still tracks the pairs.
            foreach (var (a, b) in entered)
            {
                Send(a, b);
                Send(b, a);
            }
        }

        static bool Overlap(Rect a, Rect b)
        {
            const float e = 1e-4f;
            return a.x + a.width - b.x > e && b.x + b.width - a.x > e && a.y + a.height - b.y > e && b.y + b.height - a.y > e;
        }

        static void Send(Collider2D to, Collider2D other)
        {
            if (to.destroyed || other.destroyed) return;
            foreach (Component c in to.go.components.ToArray())
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed) Engine.Call(mb, "OnTriggerEnter2D", other);
        }

        internal static List<Collider2D> At(Vector3 point)
        {
            var hits = new List<Collider2D>();
            foreach (Collider2D c in Engine.colliders)
            {
                if (!c.Live) continue;
                Rect r = c.World();
                if (point.x >= r.x && point.x <= r.x + r.width && point.y >= r.y && point.y <= r.y + r.height) hits.Add(c);
            }
            return hits;
        }

        // OnMouseOver goes to the behaviours of every object whose collider holds the mouse point.
        internal static void MouseOver()
        {
            var seen = new HashSet<GameObject>();
            foreach (Collider2D c in At(Input.mousePosition))
                if (seen.Add(c.go))
                    foreach (Component comp in c.go.components.ToArray())
                        if (comp is MonoBehaviour mb && mb.live) Engine.Call(mb, "OnMouseOver");
        }
    }

    public struct Ray
    {
        public Vector3 origin;
        /// <summary>
        /// The direction is dropped, unlike Unity's Ray, which keeps it normalized.
        /// </summary>
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; }
    }

    public struct RaycastHit
    {
        public Transform transform { get; internal set; }
    }

    public static class Physics
    {
        // Hits the nearest (lowest z) collider holding the ray's x,y.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            // maxDistance and the ray's direction play no part, and 2D colliders are tested.
            // Unity's Physics.Raycast measures along the direction up to maxDistance and hits only
            // 3D colliders.
            hitInfo = default;
            Collider2D best = null;
            foreach (Collider2D c in Physics2D.At(ray.origin))
                if (best == null || c.transform.position.z < best.transform.position.z) best = c;
            if (best == null) return false;
            hitInfo = new RaycastHit { transform = best.transform };
            return true;
        }
    }
}
