// Stand-in for the pathfinding library's GridGraph: Width x Depth cells of nodeSize around center (XY plane), a cell blocked
// where a collider on a layer in collision.mask overlaps its circle; A* over eight neighbours without cutting corners.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public class GraphCollision
    {
        public LayerMask mask;
        public float diameter = 1; // in node sizes
    }

    public class GridGraph
    {
        public int Width, Depth;
        public float nodeSize = 1;
        public Vector3 center;
        public GraphCollision collision = new GraphCollision();

        // Grid as last scanned (Width, Depth, center and nodeSize are read by Scan).
        int w, d;
        float size;
        Vector3 origin;
        bool[] walkable;

        // The size is taken from Width and Depth by the next Scan.
        public void UpdateSizeFromWidthDepth() { }

        public void Scan()
        {
            w = Width; d = Depth; size = nodeSize;
            origin = center - new Vector3(w * size * 0.5f, d * size * 0.5f, 0);
            walkable = new bool[w * d];
            for (int i = 0; i < walkable.Length; i++) walkable[i] = Free(i);
        }

        internal void UpdateCells(Bounds b)
        {
            if (walkable == null) return;
            for (int i = 0; i < walkable.Length; i++) {
                var c = Centre(i);
                if (c.x >= b.min.x && c.x <= b.max.x && c.y >= b.min.y && c.y <= b.max.y) walkable[i] = Free(i);
            }
        }

        /// <summary>
        /// Walkability here is only a 2D circle overlap at the cell centre. The pathfinding
        /// library's GridGraph tests with 3D physics, and a height raycast, unless its collision
        /// settings select 2D.
        /// </summary>
        bool Free(int i) { return Physics2D.OverlapCircle(Centre(i), collision.diameter * size * 0.5f, collision.mask) == null; }

        Vector3 Centre(int i) { return origin + new Vector3((i % w + 0.5f) * size, (i / w + 0.5f) * size, 0); }

        // The walkable cell nearest to the point, or -1.
        int Nearest(Vector3 p)
        {
            int x = Mathf.Clamp(Mathf.FloorToInt((p.x - origin.x) / size), 0, w - 1), y = Mathf.Clamp(Mathf.FloorToInt((p.y - origin.y) / size), 0, d - 1);
            if (walkable[y * w + x]) return y * w + x;
            int best = -1; float bestDist = float.PositiveInfinity;
            for (int i = 0; i < walkable.Length; i++) {
                if (!walkable[i]) continue;
                var c = Centre(i);
                float dist = (c.x - p.x) * (c.x - p.x) + (c.y - p.y) * (c.y - p.y);
                if (dist < bestDist) { bestDist = dist; best = i; }
            }
            return best;
        }

        float H(int a, int b)
        {
            int dx = Math.Abs(a % w - b % w), dy = Math.Abs(a / w - b / w);
            return Math.Max(dx, dy) + (1.41421356f - 1) * Math.Min(dx, dy);
        }

        Vector3 Clamp(Vector3 p, int cell)
        {
            var c = Centre(cell);
            float h = size * 0.5f;
            return new Vector3(Mathf.Clamp(p.x, c.x - h, c.x + h), Mathf.Clamp(p.y, c.y - h, c.y + h), c.z);
        }

        internal void Search(ABPath p)
        {
            if (walkable == null) Scan(); // never scanned: scan on first use
            int start = w * d > 0 ? Nearest(p.startPoint) : -1, end = start < 0 ? -1 : Nearest(p.endPoint);
            if (start < 0 || end < 0) { p.Error(); return; }

            var g = new float[w * d];
            var from = new int[w * d];
            var closed = new bool[w * d];
            for (int i = 0; i < g.Length; i++) { g[i] = float.PositiveInfinity; from[i] = -1; }
            var open = new PriorityQueue<int, float>();
            g[start] = 0; open.Enqueue(start, H(start, end));
            int closest = start; float closestH = H(start, end);
            while (open.Count > 0) {
                int cur = open.Dequeue();
                if (closed[cur]) continue;
                closed[cur] = true;
                float h = H(cur, end);
                if (h < closestH) { closestH = h; closest = cur; }
                if (cur == end) break;
                int cx = cur % w, cy = cur / w;
                for (int dy = -1; dy <= 1; dy++)
                    for (int dx = -1; dx <= 1; dx++) {
                        if (dx == 0 && dy == 0) continue;
                        int nx = cx + dx, ny = cy + dy;
                        if (nx < 0 || ny < 0 || nx >= w || ny >= d) continue;
                        int n = ny * w + nx;
                        if (!walkable[n] || closed[n]) continue;
                        if (dx != 0 && dy != 0 && (!walkable[cy * w + nx] || !walkable[ny * w + cx])) continue;
                        float ng = g[cur] + (dx != 0 && dy != 0 ? 1.41421356f : 1f);
                        if (ng < g[n]) { g[n] = ng; from[n] = cur; open.Enqueue(n, ng + H(n, end)); }
                    }
            }

            if (!closed[end]) {
                if (!p.calculatePartial) { p.Error(); return; }
                end = closest;
            }
            var cells = new List<Vector3>();
            for (int c = end; c >= 0; c = from[c]) cells.Add(Centre(c));
            cells.Reverse();
            p.vectorPath = cells;
            p.endPoint = Clamp(p.endPoint, end);
            p.startNode = Centre(start);
            p.nodeSize = size;
        }
    }
}
