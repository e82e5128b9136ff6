// Stand-in for the pathfinding library's Path, ABPath, OnPathDelegate and VectorMath.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        public List<Vector3> vectorPath = new List<Vector3>();
        public bool error { get; private set; }
        public float duration; // engine-clock seconds from StartPath to the result
        public OnPathDelegate callback;

        internal int graphMask = -1;
        internal float startTime;
        internal bool done;
        internal Vector3 startNode; // centre of the start cell
        internal float nodeSize;

        public void Error() { error = true; }

        // No pooling here: claims and releases are not tracked.
        public void Claim(object o) { }
        public void Release(object o) { }

        public IEnumerator WaitForPath()
        {
            while (!done) yield return null;
        }

        internal void Complete()
        {
            done = true;
            duration = Time.time - startTime;
            callback?.Invoke(this);
        }
    }

    public class ABPath : Path
    {
        public Vector3 startPoint, endPoint; // endPoint becomes the path's real end (on the last cell) once searched
        public bool calculatePartial;

        public static ABPath Construct(Vector3 start, Vector3 end, OnPathDelegate callback = null)
        {
            return new ABPath { startPoint = start, endPoint = end, callback = callback };
        }
    }

    public static class VectorMath
    {
        public static float SqrDistancePointSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            var ab = b - a;
            float len = ab.sqrMagnitude;
            float t = len > 0 ? Mathf.Clamp01(Vector3.Dot(p - a, ab) / len) : 0;
            return (a + ab * t - p).sqrMagnitude;
        }
    }
}
