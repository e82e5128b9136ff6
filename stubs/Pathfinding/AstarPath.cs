// Stand-in for the pathfinding library's AstarPath: holds the grid graphs, scans them and answers path requests a frame later.
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    public GridGraph[] graphs = new GridGraph[0];

    List<Path> queue = new List<Path>();

    void Awake() { active = this; }

    public void Scan()
    {
        foreach (var g in graphs) g.Scan();
    }

    public void UpdateGraphs(Bounds bounds)
    {
        foreach (var g in graphs) g.UpdateCells(bounds);
    }

    // Queues the path; it is searched in the next Update of the active AstarPath, then its callback runs.
    public static void StartPath(Path p, bool pushToFront = false)
    {
        p.startTime = Time.time;
        if (active == null) {
            Debug.LogError("No AstarPath in the scene: path failed");
            p.Error();
            p.Complete();
            return;
        }
        if (pushToFront) active.queue.Insert(0, p); else active.queue.Add(p);
    }

    void Update()
    {
        var paths = queue.ToArray();
        queue.Clear();
        foreach (var p in paths) {
            if (!p.error) {
                GridGraph g = null;
                for (int i = 0; i < graphs.Length && g == null; i++) if ((p.graphMask >> i & 1) != 0) g = graphs[i];
                if (g == null) p.Error(); else g.Search((ABPath)p);
            }
            p.Complete();
        }
    }
}
