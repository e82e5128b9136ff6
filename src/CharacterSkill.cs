using UnityEngine;

[RequireComponent(typeof(CharacterEntity))]
public abstract class CharacterSkill : MonoBehaviour {
	/// <summary>
	/// Radius around the gesture point searched for targets.
	/// </summary>
	const float TARGET_RADIUS = 0.3f;

	public float range;

	protected CharacterEntity owner;
	// Current input which determines the target and distance
	protected GestureData input;

	public abstract GestureShape Shape { get; }

	public virtual bool AllowOutOfRange {
		get {
			return false;
		}
	}

	public virtual bool InProgress {
		get;
		protected set;
	}

	// Position owner moves towards when using the skill
	// When InProgress is true, this variable won't be changed
	public Vector3 MoveToPos {
		get;
		protected set;
	}

	/*/
	 * May used a physics overlap/raycast to find the target. If found, InRange
	 * and Use should return non-default values. Otherwise default values.
	 * 
	 * Target should return whether it found the target immediately. If the skill can be cancelled,
	 * then InProgress must be called first to remove the "Interruptable" state.
	/*/
	public virtual void Awake() {
		owner = GetComponent<CharacterEntity>();
		InProgress = false;
	}

	public virtual bool Target(GestureData gData) {
		input = gData;
		MoveToPos = gData.origin;
		// By default a target is found only for final input.
		return gData.final;
	}

	public virtual void Cancel() {
	}

	public virtual bool InRange() {
		// Strictly less than range: at exactly range the skill counts as out of range.
		return Vector3.Distance(owner.pos, input.origin) < range;
	}

	/*/
	 * Momentarily in progress. Skills can be considered as having a total time.
	 * Instant skills are done in their entirety in Use.
	 * Lingering skills are done after the last yield statement the routine.
	/*/
	public virtual Vector3 Use() {
		InProgress = false;
		return Vector3.zero;
	}

	public virtual void Interrupt() {
	}

	public static T FindTarget<T>(Entity owner, Vector3 targetPoint,
		LayerMask targetMask, out Vector3 closestPoint) where T : EntityBehavior {
		
		float closestDist = Mathf.Infinity;
		T target = null;
		// With no target, closestPoint is the owner's own position.
		closestPoint = owner.pos;

		// Check if any valid targets in range
		Collider2D[] hitCols = Physics2D.OverlapCircleAll(targetPoint, TARGET_RADIUS, targetMask);
		foreach (Collider2D hitCol in hitCols) {
			T searchTarget = hitCol.GetComponent<T>();
			if (searchTarget != null && searchTarget.enabled && searchTarget.entity.enabled) {

				// Try to get crystal closest to click point
				// Determine if this is best target first because getting closest point on character is costly
				float dist = Vector3.Distance(searchTarget.transform.position, targetPoint);
				Bounds searchBounds = searchTarget.entity.col.bounds;
				// This point is recorded for the chosen target but plays no part in the ranking.
				Vector3 searchPoint = searchBounds.ClosestPoint(owner.pos);

				if (dist < closestDist) {
					target = searchTarget;
					closestPoint = searchPoint;
					closestDist = dist;
				}
			}
		}
		return target;
	}
}
