/*
 * Moves a Rigidbody2D along A* paths toward TargetPos. When canSearch is on, Update counts down
 * repathRate and asks the Seeker for a new path. OnPathComplete keeps the result and picks the
 * nearest waypoint. When canMove is on, FixedUpdate steers each physics step by adding force to
 * the velocity, until the last waypoint is reached or passed. The body, the collider and the path
 * start come from the parent transform when there is one, and this component claims and releases
 * each path object it keeps.
 */
using Pathfinding;
using UnityEngine;

[RequireComponent(typeof(Seeker))]
public class PathingRigidbodyLerp : MonoBehaviour {
	/// <summary>
	/// Graph masks: the value 1 (bit 0) selects graph 0, and the value 2 selects graph 1 for large
	/// movers.
	/// </summary>
	private const int GRAPH_MASK_DEFAULT = 1 << 0;
	private const int GRAPH_MASK_LARGE = 2;

	public bool canSearch;
	public bool canMove;
	public bool isLarge;
	public float repathRate = 0.2f;
	public bool allowPartial = true;
	public float speed = 3f;
	public float steeringPower = 3f;
	public float maxPathDistance;

	protected float timeSincePath = 10f;
	private float sqrMaxPathDist;
	private float maxPathSegmentLength;
	protected Seeker seeker;
	protected Transform tr;
	protected Rigidbody2D rb;
	protected Collider2D col;

	private float repathTimer = 0f;
	private bool startHasRun = false;
	private Path path;
	private int currentWaypointIndex;
	private Vector3 prevPos;
	
	public Vector3 TargetPos { get; set; }
	/// <summary>
	/// True only for a short time after a path arrives. timeSincePath starts at 10 and is set back
	/// to 10 when searching stops or a result is rejected.
	/// </summary>
	public bool HasPath { get => this.canMove && this.timeSincePath < 0.5f; }

	public event System.Action OnTargetReached;

	public event System.Action OnPathFailed;

	/// <summary>
	/// Also true when no path is held.
	/// </summary>
	public bool OnLastWaypoint { get => this.path == null || this.currentWaypointIndex >= this.path.vectorPath.Count - 1; }

	public void Awake() {
		this.tr = this.transform.parent ?? this.transform;
		this.rb = this.tr.GetComponent<Rigidbody2D>();
		this.col = this.tr.GetComponent<Collider2D>();
		this.seeker = this.GetComponent<Seeker>();
		this.prevPos = this.tr.position;

		// Computed once, so changing maxPathDistance afterwards has no effect. A
		// SimpleSmoothModifier must sit on this object, or the next line throws.
		this.sqrMaxPathDist = Mathf.Pow(this.maxPathDistance, 2);
		this.maxPathSegmentLength = this.GetComponent<SimpleSmoothModifier>().maxSegmentLength;

		// Paths start at the moved transform, which may be the parent rather than the Seeker's own
		// object.
		this.seeker.startEndModifier.adjustStartPoint = () => {
			return this.tr.position;
		};
	}

	protected void Start() {
		// OnEnable runs before Start, so the flag keeps the callback from being added until Start.
		// Later re-enables add it again after OnDisable has removed it.
		this.startHasRun = true;
		this.OnEnable();
	}

	public void OnEnable() {
		this.repathTimer = 0;
		if (this.startHasRun) {
			this.seeker.pathCallback += OnPathComplete;
		}
	}
	public void OnDisable() {
		// Ends any in-flight search and drops the held path, so nothing stays claimed while the
		// component is disabled.
		if (this.seeker != null && !this.seeker.IsDone()) this.seeker.GetCurrentPath().Error();
		if (this.path != null) this.path.Release(this);
		this.path = null;

		this.seeker.pathCallback -= OnPathComplete;
	}

	public void Repath() {
		// Zeroing the timer makes the next Update start a search; any in-flight search is first
		// ended with an error.
		this.repathTimer = 0;
		if (!this.seeker.IsDone()) this.seeker.GetCurrentPath().Error();
	}


	private void PathSearch() {
		if (this.repathTimer > 0) {
			this.repathTimer -= Time.deltaTime;
			return;
		}

		// The timer restarts even when the Seeker is busy, so a busy Seeker delays the next
		// attempt by a full repathRate.
		this.repathTimer = this.repathRate;

		if (this.seeker.IsDone()) {
			this.seeker.StartPath(this.tr.position, this.TargetPos, null, this.isLarge ? GRAPH_MASK_LARGE : GRAPH_MASK_DEFAULT);
		}
	}
	private void OnPathComplete(Path _p) {
		ABPath p = _p as ABPath;
		if (p == null) throw new System.Exception("This function only handles ABPaths, do not use special path types");
		
		// The path is claimed before the error check so that both branches can release it. An
		// older held path is released before it is replaced.
		p.Claim(this);
		if (p.error) {
			p.Release(this);
			return;
		}

		if (this.path != null) this.path.Release(this);
		
		// A partial path is accepted only when allowPartial is on. Otherwise the path's end must
		// lie within 0.3 of TargetPos.
		if (this.allowPartial || Vector3.Distance(this.TargetPos, p.endPoint) < 0.3f) {
			this.path = p;
			// Starting negative lengthens the HasPath window by the path's duration.
			this.timeSincePath = -this.path.duration;

			// A one-point path gets the current position inserted in front, so index 1 and its
			// predecessor both exist for CalculateNextSegment.
			if (this.path.vectorPath != null && this.path.vectorPath.Count == 1) {
				this.path.vectorPath.Insert(0, this.tr.position);
			}

			this.ConfigureNewPath();
		} else {
			this.path = null;
			this.timeSincePath = 10f;
			// Backs off for five times the repath rate, which is 1 s with the default 0.2.
			this.repathTimer = this.repathRate * 5;

			this.OnPathFailed?.Invoke();
		}
	}



	protected virtual void ConfigureNewPath() {
		var points = this.path.vectorPath;
		var pos = this.tr.position;

		// Reset the waypoint counter
		this.prevPos = pos;

		// Find the next closest waypoint
		// note: need to use infinity for things to work properly
		float minDist = float.PositiveInfinity;
		// Searching from index 1 keeps currentWaypointIndex - 1 valid; on a tie the earlier
		// waypoint wins.
		int closest = 1;
		for (int i = 1; i < points.Count; i++) {
			var p1 = points[i];

			var dist = Vector3.Distance(pos, p1);
			if (dist < minDist) {
				minDist = dist;
				closest = i;
			}
		}

		this.currentWaypointIndex = closest;
	}

	public void Update() {
		if (this.canSearch) {
			this.timeSincePath += Time.deltaTime;
			this.PathSearch();
		} else {
			this.timeSincePath = 10f;
		}
	}
	public void FixedUpdate() {
		if (this.canMove) {
			this.PathMove();
		} else {
			// Turning movement off drops the path, so resuming waits for a fresh search.
			if (this.path != null) {
				this.path.Release(this);
				this.path = null;
			}

			this.rb.velocity = Vector2.zero;
		}
	}
	
	private void PathMove() {
		if (this.path == null || this.path.vectorPath == null || this.path.vectorPath.Count == 0) {
			this.rb.velocity = Vector2.zero;
			return;
		}

		var pos = this.tr.position;

		// Reset the waypoint counter for a new path with the current closest waypoint index
		if (Vector3.Distance(this.prevPos, pos) > this.maxPathSegmentLength) {
			// A jump longer than one smoothed segment since the last step re-picks the nearest
			// waypoint instead of walking the index forward.
			this.ConfigureNewPath();
		}

		bool last;
		Vector3 nextPoint, segment;
		float sqrDist = this.CalculateNextSegment(out last, out nextPoint, out segment);
		if (!last) {
			Vector2 force;

			// When the body is farther than maxPathDistance from the current segment, it heads
			// straight for the waypoint; closer in, it follows the segment's direction.
			if (sqrDist > this.sqrMaxPathDist) {
				force = (nextPoint - pos).normalized * this.steeringPower;
			} else {
				force = segment.normalized * this.steeringPower;
			}

			// The force is added each step and the sum is clamped to speed. From rest, with
			// steeringPower 3 and speed 3, a single step reaches full speed, and on a turn the old
			// velocity blends with the new push.
			this.rb.velocity = Vector3.ClampMagnitude(this.rb.velocity + force, this.speed);
		} else {
			this.rb.velocity = Vector2.zero;
			this.path.Release(this);
			this.path = null;

			// Subscribers are cleared after firing, so each OnTargetReached registration fires at
			// most once.
			if (this.OnTargetReached != null) {
				this.OnTargetReached();
				this.OnTargetReached = null;
			}
		}

		this.prevPos = pos;
	}

	private float CalculateNextSegment(out bool last, out Vector3 nextPoint, out Vector3 segment) {
		var pos = this.tr.position;
		var points = this.path.vectorPath;

		// Calculate the nearest waypoint ahead of the current waypoint
		var minDist = VectorMath.SqrDistancePointSegment(points[this.currentWaypointIndex - 1], points[this.currentWaypointIndex], pos);
		// Advances only while each next segment is strictly closer and stops at the first one that
		// is not, so the index never moves back.
		for (int i = this.currentWaypointIndex + 1; i < points.Count; i++) {
			var p0 = points[i - 1];
			var p1 = points[i];

			var dist = VectorMath.SqrDistancePointSegment(p0, p1, pos);
			if (dist < minDist) {
				minDist = dist;
				this.currentWaypointIndex = i;
			} else break; // stop looking once we've found the shortest ahead of the current waypoint
		}


		// Worked example: the final segment is (1,0) ending at (5,0) and the body is at (5.2,0).
		// Then nextPoint - pos is (-0.2,0), the dot product is -0.2 and arrival is reported.
		nextPoint = points[this.currentWaypointIndex];
		segment = points[this.currentWaypointIndex] - points[this.currentWaypointIndex - 1];


		// Arrival is the last point reached or passed along the final segment.
		last = this.currentWaypointIndex == points.Count - 1 && Vector2.Dot(segment, nextPoint - pos) <= 0;

		// Returns the squared distance to the chosen segment, which PathMove compares with
		// sqrMaxPathDist.
		return minDist;
	}
}
