/*
 * Lets a character lift a Throwable and later throw or drop it, using GarnetThrow's throwMask,
 * throwSpeed and damage. Target looks for a Throwable at the gesture origin only when nothing is
 * held. Use starts PickupRoutine for anything that is not an Enemy, and after the lift delay that
 * routine parents the object under pickupParent. ThrowRoutine sweeps the held collider toward the
 * gesture end and hands the object to Throwable.Throw; DropThrowable runs it as a short drop in
 * the facing direction. Leaving a node releases whatever is held.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

[RequireComponent(typeof(GarnetThrow))]
public class GarnetPickup : CharacterSkill {
	public LayerMask pickUpMask;
	public Transform pickupParent;

	Throwable pickupTarget;
	Vector3 pickupTargetClosestPoint;

	public AudioClip[] liftSnds;
	public AudioClip throwSnd;

	GarnetThrow throwSkill;

	Throwable grabbedThrowable;

	public override GestureShape Shape {
		get { return GestureShape.UpArrow; }
	}

	public override void Awake() {
		base.Awake();

		throwSkill = GetComponent<GarnetThrow>();
	}

	public void Start() {
		GM.Z.OnNodeChange += OnNodeChange;
	}

	/// <summary>
	/// True from the moment PickupRoutine stores the object until a throw, drop or node exit clears
	/// it.
	/// </summary>
	public bool Grabbing { get { return grabbedThrowable != null; } }

	public override bool Target(GestureData gData) {
		base.Target(gData);

		if (gData.final && !Grabbing) {
			input = gData;

			pickupTarget = FindTarget<Throwable>(owner, gData.origin, pickUpMask, out pickupTargetClosestPoint);
			if (pickupTarget != null) {
				MoveToPos = pickupTargetClosestPoint;
				pickupTarget.entity.InteractFlash();
				return true;
			}
		}
		// Only a final gesture that finds a target while nothing is held counts as targeted.
		return false;
	}

	public override bool InRange() {
		if (pickupTarget != null) {
			float dist = Vector3.Distance(owner.pos, pickupTargetClosestPoint);
			return dist < range;
		}

		// With no target the range check passes, and Use then just resets InProgress.
		return true;
	}

	public override Vector3 Use() {
		Vector3 dir = Vector3.zero;

		InProgress = true;

		if (pickupTarget != null) {
			Enemy pickupTargetEnemy = pickupTarget.entity as Enemy;
			if (pickupTargetEnemy != null) {
				// Enemies are flashed and approached in Target but never lifted.
				InProgress = false;
			} else {
				StartCoroutine(PickupRoutine());
			}

			// StartCoroutine runs PickupRoutine up to its first yield straight away, so
			// grabbedThrowable is already set before pickupTarget is cleared here.
			pickupTarget = null;
			dir = (pickupTargetClosestPoint - owner.pos).normalized;
		} else {
			InProgress = false;
		}

		return dir;
	}

	IEnumerator PickupRoutine() {
		grabbedThrowable = pickupTarget;

		owner.PlayAnim("Lift", false, false);

		GM.S.PlayEffectOnce(liftSnds);

		yield return new WaitForSeconds(0.4f);
		// A stun or jump-out during the lift has dropped the object already.
		if (grabbedThrowable == null) { InProgress = false; yield break; }

		Entity.UpdateAstarBounds(grabbedThrowable.entity.col, false);
		grabbedThrowable.entity.transform.SetParent(pickupParent, false);
		grabbedThrowable.entity.transform.localPosition = Vector3.back * 0.01f;
		grabbedThrowable.entity.spTransform.localRotation = Quaternion.identity;

		yield return owner.WaitForAnim();

		InProgress = false;
	}

	public void DropThrowable() {
		if (grabbedThrowable != null) {
			// A drop aims one unit ahead along Facing, has no target and skips the throw
			// animation.
			StartCoroutine(ThrowRoutine(new GestureData(GestureShape.DownArrow, owner.pos, owner.pos + owner.Facing.normalized, null, true), null, true));
		}
	}

	public IEnumerator ThrowRoutine(GestureData inputData, Entity throwTarget, bool drop) {
		// The cast requires the held object's collider to be a BoxCollider2D.
		var bcol = (BoxCollider2D)grabbedThrowable.entity.col;

		if (!drop) {
			owner.PlayAnim("Throw", false, false);

			GM.S.PlayEffectOnce(throwSnd);

			yield return new WaitForSeconds(0.29f);
			// A stun or jump-out during the wind-up has dropped the object already.
			if (grabbedThrowable == null) yield break;
		}

		Vector3 startPos = owner.pos;
		Vector3 endPos = inputData.end;
		Vector3 castDir = endPos - startPos;

		// Offset startpos and endpos so that edges, not origin, is matched to throw and target zone
		startPos += castDir.normalized * (bcol.size.magnitude / 2.0f);
		castDir = endPos - startPos;

		RaycastHit2D hit = Physics2D.BoxCast(startPos, bcol.size, 0f, castDir.normalized, castDir.magnitude, throwSkill.throwMask);

		if (hit.collider != null) {
			// On a hit the box stops where the sweep touched. Removing the collider offset makes
			// the collider, not the transform, land at endPos.
			endPos = hit.centroid - bcol.offset;
		} else {
			endPos -= (Vector3)bcol.offset;
		}

		grabbedThrowable.entity.ResetParent();
		grabbedThrowable.entity.ResetRotation();

		grabbedThrowable.Throw(owner, throwTarget, pickupParent.localPosition, endPos, throwSkill.throwSpeed, throwSkill.damage);
		grabbedThrowable = null;
	}

	public void OnDestroy() {
		if (GM.Z != null)
			GM.Z.OnNodeChange -= OnNodeChange;
	}

	void OnNodeChange(ZE.Node nextnode, NodeChange state) {
		// On node exit the held object is released where it is, not thrown.
		if (state == NodeChange.Exit && grabbedThrowable != null) {
			grabbedThrowable.entity.ResetParent();
			grabbedThrowable.entity.ResetRotation();
			grabbedThrowable = null;
		}
	}
}
