// Stand-in for the game engine's (UnityEngine) Physics2D: queries on circle and axis-aligned box colliders
// (casts sorted by distance, starting-inside hits at distance 0, layer masks; depth limits ignored) and Simulate,
// which moves bodies and sends OnTriggerEnter2D/Stay2D/Exit2D.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        // A circle (h = 0) or a box (r = 0) in world space; the Minkowski sum of two is a rounded box.
        internal struct Shape { public Vector2 c, h; public float r; }

        public static RaycastHit2D CircleCast(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            First(CastAll(new Shape { c = origin, r = radius }, direction, distance, layerMask));

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            CastAll(new Shape { c = origin, r = radius }, direction, distance, layerMask).ToArray();

        /// <summary>
        /// The angle argument is ignored, so the box is always cast axis-aligned, while Unity
        /// rotates the box by angle degrees before casting it.
        /// </summary>
        public static RaycastHit2D BoxCast(Vector2 origin, Vector2 size, float angle, Vector2 direction, float distance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            First(CastAll(Box(origin, size), direction, distance, layerMask));

        public static RaycastHit2D Linecast(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            First(CastAll(new Shape { c = start }, end - start, (end - start).magnitude, layerMask));

        public static RaycastHit2D[] LinecastAll(Vector2 start, Vector2 end, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            CastAll(new Shape { c = start }, end - start, (end - start).magnitude, layerMask).ToArray();

        public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity)
        {
            List<Collider2D> l = OverlapAll(new Shape { c = point }, layerMask);
            return l.Count > 0 ? l[0] : null;
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            OverlapAll(new Shape { c = point }, layerMask).ToArray();

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity)
        {
            List<Collider2D> l = OverlapAll(new Shape { c = point, r = radius }, layerMask);
            return l.Count > 0 ? l[0] : null;
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            OverlapAll(new Shape { c = point, r = radius }, layerMask).ToArray();

        /// <summary>
        /// As in BoxCast, angle is ignored here, while Unity rotates the overlap box by it.
        /// </summary>
        public static Collider2D[] OverlapBoxAll(Vector2 point, Vector2 size, float angle, int layerMask = DefaultRaycastLayers,
            float minDepth = -Mathf.Infinity, float maxDepth = Mathf.Infinity) =>
            OverlapAll(Box(point, size), layerMask).ToArray();

        static Shape Box(Vector2 c, Vector2 size) => new Shape { c = c, h = new Vector2(Math.Abs(size.x) / 2f, Math.Abs(size.y) / 2f) };

        static RaycastHit2D First(List<RaycastHit2D> hits) => hits.Count > 0 ? hits[0] : default;

        static IEnumerable<Collider2D> Candidates(int layerMask)
        {
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
                if (c.isActiveAndEnabled && (layerMask & (1 << c.gameObject.layer)) != 0) yield return c;
        }

        static List<RaycastHit2D> CastAll(Shape s, Vector2 direction, float distance, int layerMask)
        {
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D c in Candidates(layerMask))
                if (Sweep(s, direction, distance, c, out RaycastHit2D h)) hits.Add(h);
            SortByDistance(hits);
            return hits;
        }

        static List<Collider2D> OverlapAll(Shape s, int layerMask)
        {
            var l = new List<Collider2D>();
            foreach (Collider2D c in Candidates(layerMask))
                if (Overlaps(s, c.GetShape())) l.Add(c);
            return l;
        }

        // Stable, so equal distances keep the colliders' order.
        internal static void SortByDistance(List<RaycastHit2D> hits)
        {
            var sorted = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(hits, x => x.distance));
            hits.Clear(); hits.AddRange(sorted);
        }

        // ---- geometry ----

        static Vector2 ClosestOnBox(Vector2 p, Vector2 c, Vector2 h) =>
            new Vector2(Math.Clamp(p.x, c.x - h.x, c.x + h.x), Math.Clamp(p.y, c.y - h.y, c.y + h.y));

        static bool Overlaps(Shape a, Shape b)
        {
            Vector2 q = ClosestOnBox(a.c, b.c, a.h + b.h);
            float r = a.r + b.r;
            return (a.c - q).sqrMagnitude <= r * r;
        }

        // Sweeps shape a from a.c along direction for up to maxDist against collider c.
        internal static bool Sweep(Shape a, Vector2 direction, float maxDist, Collider2D col, out RaycastHit2D hit)
        {
            hit = default;
            Shape b = col.GetShape();
            Vector2 d = direction.normalized;
            Vector2 H = a.h + b.h;
            float R = a.r + b.r;
            if (Overlaps(a, b))
            {
                // Starts inside: distance 0.
                Vector2 p = b.r > 0f ? (((a.c - b.c).sqrMagnitude <= b.r * b.r) ? a.c : b.c + (a.c - b.c).normalized * b.r) : ClosestOnBox(a.c, b.c, b.h);
                hit = new RaycastHit2D { collider = col, centroid = a.c, point = p, distance = 0f };
                return true;
            }
            if (d.x == 0f && d.y == 0f) return false;
            float t = RayRoundedBox(a.c, d, b.c, H, R);
            if (t < 0f || t > maxDist) return false;
            Vector2 cen = a.c + d * t;
            Vector2 n;
            if (R > 1e-6f)
            {
                n = cen - ClosestOnBox(cen, b.c, H);
                n = n.sqrMagnitude > 1e-12f ? n.normalized : -d;
            }
            else
            {
                // Box on box (or a ray on a box): the face that was crossed.
                float rx = H.x > 0f ? Math.Abs(cen.x - b.c.x) / H.x : 0f, ry = H.y > 0f ? Math.Abs(cen.y - b.c.y) / H.y : 0f;
                n = rx >= ry ? new Vector2(Math.Sign(cen.x - b.c.x), 0f) : new Vector2(0f, Math.Sign(cen.y - b.c.y));
                if (n.x == 0f && n.y == 0f) n = -d;
            }
            Vector2 point = b.r > 0f ? b.c + n * b.r : ClosestOnBox(cen - n * a.r, b.c, b.h);
            hit = new RaycastHit2D { collider = col, centroid = cen, point = point, distance = t };
            return true;
        }

        // Entry distance of the ray (origin outside) into the box of half size h rounded by radius r; -1 if missed.
        static float RayRoundedBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h, float r)
        {
            float best = -1f;
            void Take(float t) { if (t >= 0f && (best < 0f || t < best)) best = t; }
            Take(RayBox(o, d, c, new Vector2(h.x + r, h.y)));
            Take(RayBox(o, d, c, new Vector2(h.x, h.y + r)));
            if (r > 0f)
            {
                Take(RayCircle(o, d, new Vector2(c.x - h.x, c.y - h.y), r));
                Take(RayCircle(o, d, new Vector2(c.x + h.x, c.y - h.y), r));
                Take(RayCircle(o, d, new Vector2(c.x - h.x, c.y + h.y), r));
                Take(RayCircle(o, d, new Vector2(c.x + h.x, c.y + h.y), r));
            }
            return best;
        }

        static float RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 h)
        {
            double t0 = 0, t1 = double.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                double oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y, lo = i == 0 ? c.x - h.x : c.y - h.y, hi = i == 0 ? c.x + h.x : c.y + h.y;
                if (Math.Abs(di) < 1e-12) { if (oi < lo || oi > hi) return -1f; continue; }
                double ta = (lo - oi) / di, tb = (hi - oi) / di;
                if (ta > tb) (ta, tb) = (tb, ta);
                t0 = Math.Max(t0, ta); t1 = Math.Min(t1, tb);
                if (t0 > t1) return -1f;
            }
            return (float)t0;
        }

        static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float r)
        {
            Vector2 f = o - c;
            float b = Vector2.Dot(f, d), cc = f.sqrMagnitude - r * r;
            if (cc <= 0f) return 0f;
            float disc = b * b - cc;
            if (disc < 0f || b > 0f) return -1f;
            return -b - (float)Math.Sqrt(disc);
        }

        // ---- simulation ----

        sealed class RefPair : IEqualityComparer<(Collider2D, Collider2D)>
        {
            public bool Equals((Collider2D, Collider2D) x, (Collider2D, Collider2D) y) =>
                ReferenceEquals(x.Item1, y.Item1) && ReferenceEquals(x.Item2, y.Item2);
            public int GetHashCode((Collider2D, Collider2D) p) =>
                RuntimeHelpers.GetHashCode(p.Item1) * 31 + RuntimeHelpers.GetHashCode(p.Item2);
        }

        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>(new RefPair());
        static List<(Collider2D, Collider2D)> touchingOrder = new List<(Collider2D, Collider2D)>();

        // The layer collision matrix of the project's settings (set by the host): pairs of layers whose colliders never meet.
        static readonly HashSet<int> ignoredLayers = new HashSet<int>();
        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
            if (ignore) ignoredLayers.Add(key); else ignoredLayers.Remove(key);
        }
        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            return ignoredLayers.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        // Called by the engine stand-in once a frame after FixedUpdate: moves the bodies, then sends trigger messages
        // for pairs where one side is a trigger and one side has a Rigidbody2D (Exit also when a side went away).
        public static bool Simulate(float deltaTime)
        {
            foreach (Rigidbody2D rb in Object.FindObjectsOfType<Rigidbody2D>()) rb.Step(deltaTime);

            var cols = new List<Collider2D>();
            var shapes = new List<Shape>();
            var bodies = new List<Rigidbody2D>();
            foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
            {
                if (!c.isActiveAndEnabled) continue;
                cols.Add(c); shapes.Add(c.GetShape()); bodies.Add(c.attachedRigidbody);
            }

            var now = new HashSet<(Collider2D, Collider2D)>(new RefPair());
            var nowOrder = new List<(Collider2D, Collider2D)>();
            var enter = new List<(Collider2D, Collider2D)>();
            var stay = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    // Pairs where neither collider is a trigger are skipped. Solid colliders
                    // therefore pass through each other and get no
                    // OnCollisionEnter2D/Stay2D/Exit2D, unlike Unity, which resolves such contacts
                    // and sends those messages.
                    if (!cols[i].isTrigger && !cols[j].isTrigger) continue;
                    if (GetIgnoreLayerCollision(cols[i].gameObject.layer, cols[j].gameObject.layer)) continue;
                    Rigidbody2D ri = bodies[i], rj = bodies[j];
                    if (ri is null && rj is null || ReferenceEquals(ri, rj)) continue;
                    if (!Overlaps(shapes[i], shapes[j])) continue;
                    var key = cols[i].GetInstanceID() < cols[j].GetInstanceID() ? (cols[i], cols[j]) : (cols[j], cols[i]);
                    now.Add(key); nowOrder.Add(key);
                    (touching.Contains(key) ? stay : enter).Add(key);
                }
            var exit = new List<(Collider2D, Collider2D)>();
            foreach (var p in touchingOrder) if (!now.Contains(p)) exit.Add(p);
            touching = now; touchingOrder = nowOrder;

            Send("OnTriggerEnter2D", enter);
            Send("OnTriggerStay2D", stay);
            Send("OnTriggerExit2D", exit);
            return true;
        }

        static void Send(string message, List<(Collider2D, Collider2D)> pairs)
        {
            foreach (var (a, b) in pairs)
            {
                if (a != null) a.gameObject.SendMessage(message, b, SendMessageOptions.DontRequireReceiver);
                if (b != null) b.gameObject.SendMessage(message, a, SendMessageOptions.DontRequireReceiver);
            }
        }
    }
}
