/*
 * Lets a character pull an object toward the point where a gesture started, using a whip. On a
 * final gesture, Target looks near the gesture's end point for a Pullable, or failing that a
 * Throwable, and sets MoveToPos. InRange tests whichever target was found against pullRange, and
 * Use aims from the owner toward the stored closest point and starts PullRoutine. PullRoutine
 * draws the whip line built in Awake, then pulls the Pullable, hits an enemy with a pull, or flies
 * the Throwable to the gesture origin while the owner hops back. The two targets and
 * targetClosestPoint carry state from Target into Use and the routine.
 */
using UnityEngine;
using Vectrosity;
using DG.Tweening;
using System.Collections;

public class AmethystPull : CharacterSkill {
	public LayerMask pullMask;
	public LayerMask pressureMask;
	public float pullRange;

	public AudioClip[] pullSnds;

	public MoveGuide moveGuidePrefab;
	private MoveGuide moveGuide;

	public Transform whipFollow;
	public Texture2D whipTexture;
	public Texture2D whipEndTexture;
	VectorLine whipLine;

	Throwable throwableTarget;
	Pullable pullableTarget;
	Vector3 targetClosestPoint;

	/// <summary>
	/// Seconds the whip tip takes to reach the target; combined with the 1.05 factor in PullRoutine
	/// the tip ends slightly past it.
	/// </summary>
	const float whipPullTime = 0.19f;

	public override GestureShape Shape {
		get { return GestureShape.PullBackLine; }
	}

	public override void Awake() {
		base.Awake();

		// Guide line setup
		moveGuide = Instantiate(moveGuidePrefab);
		moveGuide.Init(GestureDetect.amethystColor);

		// Whip end cap rendering
		VectorLine.SetEndCap("WhipLineCap", EndCap.Back, -1.0f, whipTexture, whipEndTexture);

		// The whip is a two-point line: point 0 tracks whipFollow and point 1 moves out toward the
		// target each frame. It stays hidden until PullRoutine shows it.
		whipLine = new VectorLine("WhipLine", new System.Collections.Generic.List<Vector3>() { Vector3.zero, Vector3.zero }, 30.0f, LineType.Continuous) {
			endCap = "WhipLineCap",
		};
		whipLine.active = false;
	}

	public override bool Target(GestureData gData) {
		input = gData;

		if (gData.final) {
			// A Pullable wins over a Throwable; the Throwable search runs only when no Pullable
			// was found, and a Pullable clears the Throwable of an earlier gesture.
			pullableTarget = FindTarget<Pullable>(owner, gData.end, pullMask, out targetClosestPoint);
			throwableTarget = pullableTarget == null ? FindTarget<Throwable>(owner, gData.end, pullMask, out targetClosestPoint) : null;

			if (throwableTarget != null) {
				throwableTarget.entity.InteractFlash();

				// If the gesture began on a pressure plate, the origin moves to that plate's
				// collider center, and the code below uses it for MoveToPos and the guide.
				Vector3 p; var ptarget = FindTarget<ActivateablePressure>(owner, gData.origin, pressureMask, out p);
				if (ptarget != null) {
					gData.origin = ptarget.entity.col.bounds.center;
					ptarget.entity.InteractFlash();
				}
			}
			if (pullableTarget != null) {
				pullableTarget.entity.InteractFlash();
			}

			if (throwableTarget != null || pullableTarget != null) {
				MoveToPos = gData.origin;

				moveGuide.Play(gData.origin);
			} else {
				// With no target, MoveToPos is set to the owner's own position rather than the
				// gesture point.
				MoveToPos = owner.pos;
			}
		} else {
			MoveToPos = gData.origin;
		}

		// Only a finished gesture counts as targeted; partial gestures just preview MoveToPos at
		// the origin.
		return gData.final;
	}

	public override bool InRange() {
		if (!base.InRange()) return false;

		// Either target within pullRange is enough; with neither set this returns false.
		if (throwableTarget != null && Vector3.Distance(throwableTarget.entity.pos, owner.pos) < pullRange) return true;
		if (pullableTarget != null && Vector3.Distance(pullableTarget.entity.pos, owner.pos) < pullRange) return true;

		return false;
	}

	public override Vector3 Use() {
		// Example: a closest point 3 units to the right gives (2,0,0). The routine negates this to
		// knock enemies toward the owner, and reverses it for the owner's hop.
		Vector3 pullDir = (targetClosestPoint - owner.pos).normalized * 2.0f;

		StartCoroutine(PullRoutine(pullDir));

		return pullDir;
	}

	IEnumerator PullRoutine(Vector3 pullDirection) {
		InProgress = true;

		Vector3 whipOffset = new Vector3(0, 0.5f, -0.5f);

		Entity targetEntity = null;
		if (pullableTarget != null) {
			targetEntity = pullableTarget.entity;
			// A Pullable's pullPoint local position replaces the default offset as the whip's aim
			// point.
			whipOffset = pullableTarget.pullPoint.localPosition;
		} else if (throwableTarget != null) {
			targetEntity = throwableTarget.entity;
		}
		if (targetEntity == null) {
			InProgress = false;
			yield break;
		}

		GM.S.PlayEffectOnce(pullSnds);

		owner.PlayAnim("Pull", false, false);
		yield return new WaitForSeconds(0.47f);

		// Whip grab out cinematic
		whipLine.active = true;
		whipLine.points3[0] = whipFollow.position;
		whipLine.points3[1] = whipFollow.position;
		whipLine.Draw3D();
		float t = 0.0f;
		while (t < whipPullTime && targetEntity != null) {
			t += Time.deltaTime;

			// At t = 0.19 the factor is 1.05, and LerpUnclamped lets the tip overshoot the target
			// by 5%.
			float whipLerp = ((t / whipPullTime) * 1.05f);
			whipLine.points3[0] = whipFollow.position;
			whipLine.points3[1] = Vector3.LerpUnclamped(whipFollow.position, targetEntity.pos + whipOffset, whipLerp);
			whipLine.Draw3D();

			yield return 0;
		}

		whipLine.active = false;

		if (targetEntity != null) {
			if (pullableTarget != null) {
				pullableTarget.Pull(owner, false);
			} else if (throwableTarget != null) {
				Enemy pullTargetEnemy = throwableTarget.entity as Enemy;
				if (pullTargetEnemy != null) {
					// Enemies are not tweened here; they take a zero-damage Pull hit along
					// -pullDirection, toward the owner.
					pullTargetEnemy.Hit(owner, DamageType.Pull, 0, -pullDirection);
					throwableTarget = null;
				} else {
					// Subtracting the collider offset puts the collider, not the transform, on the
					// origin.
					Vector3 endPos = (input.origin - (Vector3)throwableTarget.entity.col.offset);

					// Pathfinding bounds are cleared for the flight and restored in OnComplete at
					// the new place.
					Entity.UpdateAstarBounds(throwableTarget.entity.col, false);

					// The sprite rises 1 unit and falls back over 0.5 s while the root moves
					// linearly for 0.5 s, which gives an arc.
					throwableTarget.entity.spTransform.DOLocalMove(Vector3.up * 1.0f + Vector3.back * 0.01f, 0.25f).SetEase(Ease.OutSine);
					throwableTarget.entity.spTransform.DOLocalMove(Vector3.zero, 0.25f).SetEase(Ease.InSine).SetDelay(0.25f);
					throwableTarget.entity.transform.DOMove(endPos, 0.5f).SetEase(Ease.Linear).OnComplete(() => {
						Entity.UpdateAstarBounds(targetEntity.col, true);
					});
					throwableTarget = null;

					var jumpTween = owner.transform.DOBlendableMoveBy(pullDirection.normalized * -2.0f, 0.3f).SetEase(Ease.InOutSine);
					yield return jumpTween.WaitForCompletion();
				}
			}
		}

		yield return owner.WaitForAnim();
		
		InProgress = false;
	}

	public void OnDestroy() {
		// Removes the end cap that Awake registered under this name.
		VectorLine.RemoveEndCap("WhipLineCap");
	}
}
