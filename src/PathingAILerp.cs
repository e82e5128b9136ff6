/*
 * Adapts the AILerp path follower so an agent on a child object plans from its parent's transform
 * and stops searching once the target is reached.
 */
using UnityEngine;

public class PathingAILerp : AILerp
{
    protected Rigidbody2D rb;

    public bool OnLastWaypoint
    {
        get
        {
            // True with no path, or once the index reaches the last entry of vectorPath.
            return path == null ||
                (currentWaypointIndex >= (path.vectorPath.Count - 1));
        }
    }

    protected override void Awake()
    {
        tr = transform.parent;
        rb = tr.GetComponentInChildren<Rigidbody2D>();
        seeker = GetComponent<Seeker>();
        // Paths start at the parent's position instead of the start point passed to the seeker.
        seeker.startEndModifier.adjustStartPoint = () => { return tr.position; };
    }

    public override void ForceSearchPath()
    {
        if (target == null)
        {
            throw new System.InvalidOperationException("Target is null");
        }

        lastRepath = Time.time;

        Vector3 targetPosition = target.position;
        Vector3 startPoint = GetFeetPosition();

        canSearchAgain = false;
        seeker.StartPath(startPoint, targetPosition);
    }

    public override void OnTargetReached()
    {
        canSearch = false;
    }
}
