// Stand-in for the game engine's (UnityEngine) Collider2D, CircleCollider2D and BoxCollider2D: axis-aligned shapes
// placed at transform.position + offset, scaled by lossyScale (rotation ignored); used by Physics2D.
using System;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        // Empty while the collider is disabled, as in the engine; 2D bounds have no depth (z = transform's z).
        public Bounds bounds
        {
            get
            {
                if (!isActiveAndEnabled) return new Bounds();
                Physics2D.Shape s = GetShape();
                return new Bounds(new Vector3(s.c.x, s.c.y, transform.position.z), new Vector3(2f * (s.h.x + s.r), 2f * (s.h.y + s.r), 0f));
            }
        }

        internal Vector2 WorldCenter(out Vector2 scale)
        {
            Vector3 ls = transform.lossyScale;
            scale = new Vector2(Math.Abs(ls.x), Math.Abs(ls.y));
            Vector3 p = transform.position;
            return new Vector2(p.x + offset.x * ls.x, p.y + offset.y * ls.y);
        }

        internal abstract Physics2D.Shape GetShape();
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override Physics2D.Shape GetShape()
        {
            Vector2 c = WorldCenter(out Vector2 s);
            return new Physics2D.Shape { c = c, h = Vector2.zero, r = radius * Math.Max(s.x, s.y) };
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override Physics2D.Shape GetShape()
        {
            Vector2 c = WorldCenter(out Vector2 s);
            return new Physics2D.Shape { c = c, h = new Vector2(Math.Abs(size.x) * s.x / 2f, Math.Abs(size.y) * s.y / 2f), r = 0f };
        }
    }
}
