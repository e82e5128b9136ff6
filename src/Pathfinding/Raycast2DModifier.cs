/*
 * Path modifier that drops an intermediate waypoint whenever a 2D line or circle cast between its
 * two neighbours hits nothing on mask, and repeats the pass iterations times. Apply copies the
 * path into a buffer, simplifies it there and writes it back; ValidateLine performs each cast.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    [System.Serializable]
    [AddComponentMenu("Pathfinding/Modifiers/Raycast 2D Simplifier")]
    [RequireComponent(typeof(Seeker))]
    public class Raycast2DModifier : MonoModifier
    {
        public override int Order { get { return 40; } }
        public LayerMask mask = (LayerMask)(-1);

        public bool thickRaycast;
        public float thickRaycastRadius;
        public Vector3 raycastOffset = Vector3.zero;
        public int iterations = 2;

        /// <summary>
        /// Static scratch list shared by every instance and cleared at the start of each Apply.
        /// </summary>
        private static List<Vector3> _nodes;

        public override void Apply(Path p)
        {
            if (iterations <= 0)
                return;

            if (_nodes == null)
            {
                _nodes = new List<Vector3>(p.vectorPath.Count);
            }
            else
            {
                _nodes.Clear();
            }

            _nodes.AddRange(p.vectorPath);

            for (int i = 0; i < iterations; i++)
            {
                // j advances only when the shortcut is blocked, so one anchor can absorb several
                // points. A,B,C,D with A to C and A to D clear becomes A,C,D and then A,D. Paths
                // with fewer than three points pass through unchanged.
                for (int j = 0; j < _nodes.Count - 2;)
                {
                    Vector3 v1 = _nodes[j];
                    Vector3 v2 = _nodes[j + 2];

                    if (ValidateLine(v1, v2))
                        _nodes.RemoveAt(j + 1);
                    else
                        j++;
                }
            }

            p.vectorPath.Clear();
            p.vectorPath.AddRange(_nodes);
        }

        private bool ValidateLine(Vector3 v1, Vector3 v2)
        {
            // A radius of zero or less falls back to the line cast. The circle cast offsets only
            // its origin, because its direction and length come from v2 - v1.
            if (thickRaycast && thickRaycastRadius > 0)
            {
                RaycastHit2D hit = Physics2D.CircleCast(v1 + raycastOffset, thickRaycastRadius, (Vector2)(v2 - v1), (v2 - v1).magnitude, (int)mask);
                if (hit)
                {
                    return false;
                }
            }
            else
            {
                RaycastHit2D hit = Physics2D.Linecast(v1 + raycastOffset, v2 + raycastOffset, (int)mask);
                if (hit)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
