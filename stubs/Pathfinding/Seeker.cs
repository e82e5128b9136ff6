// Stand-in for the pathfinding library's Seeker, StartEndModifier, MonoModifier and SimpleSmoothModifier.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Pathfinding;

public class Seeker : MonoBehaviour
{
    public StartEndModifier startEndModifier = new StartEndModifier();
    public OnPathDelegate pathCallback;

    Path path;

    public bool IsDone() { return path == null || path.done || path.error; }

    public Path GetCurrentPath() { return path; }

    public Path StartPath(Vector3 start, Vector3 end) { return StartPath(start, end, null); }

    // A new request cancels the one still running; only the current path's result is handed out.
    public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback, int graphMask = -1)
    {
        if (!IsDone()) path.Error();
        var p = ABPath.Construct(start, end);
        p.graphMask = graphMask;
        p.callback = q => OnPathComplete(q, callback);
        path = p;
        AstarPath.StartPath(p);
        return p;
    }

    void OnPathComplete(Path p, OnPathDelegate callback)
    {
        if (this == null || p != path) return;
        if (!p.error) {
            startEndModifier.Apply(p);
            foreach (var m in GetComponents<MonoModifier>().Where(m => m.enabled).OrderBy(m => m.Order)) m.Apply(p);
        }
        pathCallback?.Invoke(p);
        callback?.Invoke(p);
    }
}

namespace Pathfinding
{
    // Runs first: the path starts at adjustStartPoint() (else the requested start) and ends at endPoint, both kept on their cells.
    public class StartEndModifier
    {
        public Func<Vector3> adjustStartPoint;

        public void Apply(Path p)
        {
            var vp = p.vectorPath;
            if (vp.Count == 0) return;
            var ab = p as ABPath;
            var start = adjustStartPoint != null ? adjustStartPoint() : ab.startPoint;
            float h = p.nodeSize * 0.5f;
            if (vp.Count > 1) vp[0] = new Vector3(Mathf.Clamp(start.x, p.startNode.x - h, p.startNode.x + h), Mathf.Clamp(start.y, p.startNode.y - h, p.startNode.y + h), p.startNode.z);
            vp[vp.Count - 1] = ab.endPoint;
        }
    }

    public abstract class MonoModifier : MonoBehaviour
    {
        public abstract int Order { get; }
        public abstract void Apply(Path p);
    }

    // Splits the path's segments so that none is longer than maxSegmentLength (no further smoothing).
    public class SimpleSmoothModifier : MonoModifier
    {
        public float maxSegmentLength = 2;

        public override int Order { get { return 50; } }

        public override void Apply(Path p)
        {
            var vp = p.vectorPath;
            if (vp.Count < 2 || maxSegmentLength <= 0) return;
            var result = new List<Vector3> { vp[0] };
            for (int i = 1; i < vp.Count; i++) {
                int pieces = Mathf.CeilToInt(Vector3.Distance(vp[i - 1], vp[i]) / maxSegmentLength);
                for (int k = 1; k < pieces; k++) result.Add(Vector3.Lerp(vp[i - 1], vp[i], (float)k / pieces));
                result.Add(vp[i]);
            }
            p.vectorPath = result;
        }
    }
}
