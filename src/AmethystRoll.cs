/*
 * Gives a character a wind-up-line skill with two outcomes. If the final gesture starts on an
 * ActivateableWind, Use runs Wind, which turns that mechanism for one second in a direction taken
 * from the sign of the gesture's vertical component. Otherwise Use runs Roll, which dashes the
 * owner along the gesture with a damaging hit collider until it reaches a wall, the current node's
 * bounds or rollRange. rollRoutine blocks overlapping runs, and Interrupt stops the running
 * routine and its tween.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class AmethystRoll : CharacterSkill, IHitColliderPassthrough {
	public float rollRange;
	public float rollHitRadius;

	public LayerMask obstacleMask;
	public LayerMask hitMask;
	public LayerMask windMask;

	public int damage;
	public HitCollider hitCollider;

	public AudioClip spinSnd;

	Coroutine rollRoutine;
	Tween rollTween;

	ActivateableWind windupTarget;

	public override GestureShape Shape {
		get { return GestureShape.WindUpLine; }
	}

	public override bool AllowOutOfRange {
		get { return true; }
	}

	public void Start() {
		// Trigger contacts on the hit collider come back through OnHitColliderTriggerEnter2D.
		hitCollider.Init(this, hitMask, rollHitRadius);
	}

	public override bool Target(GestureData gData) {
		if (gData.final) {
			Vector3 p = Vector3.zero;
			windupTarget = FindTarget<ActivateableWind>(owner, gData.origin, windMask, out p);
			if (windupTarget != null) {
				MoveToPos = windupTarget.entity.pos;
				windupTarget.entity.InteractFlash();
			}
		}
		base.Target(gData);

		return gData.final;
	}

	public override Vector3 Use() {
		if (rollRoutine != null) {
			Debug.LogError("Error: Skill coroutine hasn't finished yet.");
			return Vector3.zero;
		}

		InProgress = true;

		Vector3 rollDir = input.end - input.origin;

		if (windupTarget == null) {
			rollRoutine = StartCoroutine(Roll(rollDir.normalized));
		} else {
			rollRoutine = StartCoroutine(Wind(rollDir.normalized));
		}

		return rollDir;
	}

	IEnumerator Wind(Vector3 spinDir) {
		owner.PlayAnim("Spindash", false, false);

		float windTimer = 1.0f;
		// Upward gestures turn the mechanism one way (1), anything else the other (-1).
		int direction = spinDir.y > 0 ? 1 : -1;
		while (windTimer > 0) {
			windupTarget.Wind(direction);

			windTimer -= Time.deltaTime;
			yield return 0;
		}

		GM.S.PlayEffectOnce(spinSnd);

		owner.PlayAnim("Spindash_Out", false, false);
		owner.AddAnim("Idle", true);

		windupTarget = null;
		rollRoutine = null;

		InProgress = false;
	}

	IEnumerator Roll(Vector3 rollDir) {
		Vector3 rollStartPos = owner.pos;

		GM.S.PlayEffectOnce(spinSnd);

		owner.PlayAnim("Spindash", false, false);
		yield return new WaitForSeconds(0.1f);

		hitCollider.Enable();

		// The ray starts 100 units ahead and points back, so it meets the node bounds at their far
		// edge in the roll direction. 100 minus that distance is the room left: an edge 6 units
		// ahead gives a hit at 94, so 6.
		Ray rollRay = new Ray(rollStartPos + rollDir * 100, -rollDir);
		float rollMaxRange;

		GM.Z.CurrentNodeBounds.IntersectRay(rollRay, out rollMaxRange);
		rollMaxRange = 100.0f - rollMaxRange;
		rollMaxRange = Mathf.Min(rollRange, rollMaxRange);

		RaycastHit2D hit = Physics2D.CircleCast(rollStartPos, 0.5f, rollDir, rollMaxRange, obstacleMask);

		Vector3 rollEndPos;
		if (hit.collider != null) {
			// On contact the end is the cast circle's center at the hit, moved a further half unit
			// along the roll.
			rollEndPos = (Vector3)hit.centroid + rollDir * 0.5f;
		} else {
			rollEndPos = rollStartPos + rollDir * rollMaxRange;
		}

		float dist = Vector3.Distance(rollStartPos, rollEndPos);
		// Duration scales with distance: a full rollRange takes 0.4 s and half of it takes 0.2 s.
		rollTween = owner.transform.DOMove(rollEndPos, (0.4f) * (dist / rollRange)).SetEase(Ease.Linear);
		yield return rollTween.WaitForCompletion();
		rollTween = null;

		// Waiting one physics step lets triggers at the end position register before the collider
		// turns off.
		yield return new WaitForFixedUpdate();
		hitCollider.Disable();

		owner.PlayAnim("Spindash_Out", false, false);
		owner.AddAnim("Idle", true);

		yield return new WaitForSeconds(1.0f);

		rollRoutine = null;
		InProgress = false;
	}

	public override void Interrupt() {
		StopCoroutine(rollRoutine);
		if (rollTween != null) rollTween.Kill();
		hitCollider.Disable();

		owner.PlayAnim("Idle", true, false);

		rollRoutine = null;

		InProgress = false;
	}

	public void OnHitColliderTriggerEnter2D(Collider2D collision) {
		Entity entity = collision.GetComponent<Entity>();
		if (entity != null) {
			// An entity takes damage each time it enters the hit collider.
			entity.Hit(owner, DamageType.Default, damage);
		}
	}
}
