// Stand-in for the pathfinding library's AILerp: searches a path to target every repathRate seconds and moves along it at speed.
using UnityEngine;
using Pathfinding;

public class AILerp : MonoBehaviour
{
    public Transform target;
    public float repathRate = 0.5f;
    public float speed = 3;
    public bool canSearch = true;
    public bool canMove = true;

    protected Transform tr;
    protected Seeker seeker;
    protected Path path;
    protected int currentWaypointIndex;
    protected float lastRepath = float.NegativeInfinity;
    protected bool canSearchAgain = true;
    bool targetReached;

    protected virtual void Awake()
    {
        tr = transform;
        seeker = GetComponent<Seeker>();
    }

    protected virtual void Start() { seeker.pathCallback += OnPathComplete; }

    public virtual Vector3 GetFeetPosition() { return tr.position; }

    public virtual void ForceSearchPath()
    {
        lastRepath = Time.time;
        canSearchAgain = false;
        seeker.StartPath(GetFeetPosition(), target.position);
    }

    public virtual void OnTargetReached() { }

    void OnPathComplete(Path p)
    {
        canSearchAgain = true;
        if (p.error) return;
        path = p;
        currentWaypointIndex = 0;
        targetReached = false;
    }

    protected virtual void Update()
    {
        if (canSearch && canSearchAgain && target != null && Time.time - lastRepath >= repathRate) ForceSearchPath();
        if (!canMove || path == null || targetReached) return;
        var vp = path.vectorPath;
        float step = speed * Time.deltaTime;
        while (currentWaypointIndex < vp.Count) {
            var pos = tr.position;
            // Only the waypoint's x and y are followed and the current z is kept. The pathfinding
            // library's AILerp moves along the path's full 3D points.
            var next = new Vector3(vp[currentWaypointIndex].x, vp[currentWaypointIndex].y, pos.z);
            float dist = Vector3.Distance(pos, next);
            if (dist > step) { tr.position = pos + (next - pos) / dist * step; return; }
            tr.position = next;
            step -= dist;
            if (currentWaypointIndex == vp.Count - 1) { targetReached = true; OnTargetReached(); return; }
            currentWaypointIndex++;
        }
    }
}
