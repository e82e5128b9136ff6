// Stand-in for the game engine's (UnityEngine) Rigidbody2D: velocity, forces and MovePosition move the transform
// in Physics2D.Simulate; no gravity, drag or collision response. Cast sweeps the body's colliders.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public Vector2 position
        {
            get => transform.position;
            set { Vector3 p = transform.position; transform.position = new Vector3(value.x, value.y, p.z); }
        }

        Vector2 pendingForce;
        bool hasMoveTarget;
        Vector2 moveTarget;

        public void MovePosition(Vector2 p) { moveTarget = p; hasMoveTarget = true; }

        // Force mode: the velocity changes by force / mass * dt at the next step (mass 1).
        public void AddForce(Vector2 force) { pendingForce += force; }

        // Sweeps each collider attached to this body along direction; solid colliders of other bodies only, on layers
        // the layer collision matrix lets meet the body's. Results sorted by distance.
        public int Cast(Vector2 direction, RaycastHit2D[] results, float distance = Mathf.Infinity)
        {
            var hits = new List<RaycastHit2D>();
            Collider2D[] all = FindObjectsOfType<Collider2D>();
            foreach (Collider2D own in all)
            {
                if (!own.isActiveAndEnabled || own.attachedRigidbody != this) continue;
                Physics2D.Shape s = own.GetShape();
                foreach (Collider2D c in all)
                {
                    if (!c.isActiveAndEnabled || c.isTrigger || c.attachedRigidbody == this) continue;
                    if (Physics2D.GetIgnoreLayerCollision(own.gameObject.layer, c.gameObject.layer)) continue;
                    if (Physics2D.Sweep(s, direction, distance, c, out RaycastHit2D h)) hits.Add(h);
                }
            }
            Physics2D.SortByDistance(hits);
            int n = System.Math.Min(hits.Count, results.Length);
            for (int i = 0; i < n; i++) results[i] = hits[i];
            return n;
        }

        internal void Step(float dt)
        {
            if (pendingForce.x != 0f || pendingForce.y != 0f) { velocity += pendingForce * dt; pendingForce = Vector2.zero; }
            if (hasMoveTarget) { hasMoveTarget = false; position = moveTarget; }
            else if (velocity.x != 0f || velocity.y != 0f) position += velocity * dt;
        }
    }
}
