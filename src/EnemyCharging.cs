/*
 * A charging enemy that dashes in a straight line at its target, with a charge guide shown first.
 * The dash is cut short at the node's bounds and at obstacles. Damage comes from an overlap check
 * at launch and from a HitCollider that is enabled only while the dash tween runs.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class EnemyCharging : Enemy, IHitColliderPassthrough {

	[Header("Charging Properties")]
	public ArrowGuide chargeGuidePrefab;
	ArrowGuide chargeGuide;
	public HitCollider hitCollider;
	public bool noAttackOut;
	public LayerMask obstacleMask;
	bool hasAttackOut;

	Tween attackTween;

	public override void Start() {
		base.Start();
		hasAttackOut = skAnim.skeleton.Data.FindAnimation("Attack_Out") != null;

		chargeGuide = Instantiate(chargeGuidePrefab);
		chargeGuide.Init(guideColor);

		hitCollider.Init(this, hitMask, hitRange);
	}

	protected override IEnumerator AttackRoutine(Entity target) {
		// initial directioning
		Vector3 attackPos = attackTarget.pos;
		Vector3 attackDir = attackPos - pos;

		// check for node bounds
		Ray rollRay = new Ray(pos + attackDir.normalized * 100, -attackDir.normalized);
		float chargeMaxRange;
		GM.Z.CurrentNodeBounds.IntersectRay(rollRay, out chargeMaxRange);
		chargeMaxRange = Mathf.Min(range, 100 - chargeMaxRange);

		// revise attack position and direction
		attackPos = pos + attackDir.normalized * chargeMaxRange;
		attackDir = attackPos - pos;

		Facing = attackDir;

		PlayInterruptableEffect(attackSnd);
		PlayAnim("Attack", true, false);

		chargeGuide.transform.position = pos;
		chargeGuide.targetRotation = Quaternion.FromToRotation(Vector3.left, attackDir);
		yield return chargeGuide.TweenTo(chargeMaxRange, hitWindup).WaitForCompletion();
		interruptable = false;

		// Anything already touching the enemy at launch is hit.
		Collider2D[] attackHits = Physics2D.OverlapCircleAll(pos, hitRange, hitMask);

		foreach (Collider2D c in attackHits) {
			OnHitColliderTriggerEnter2D(c);
		}

		bool hitObstacle = false;
		// A circle as wide as the enemy stops the dash at the first obstacle's centroid.
		RaycastHit2D hit = Physics2D.CircleCast(pos, radius, attackDir, chargeMaxRange, obstacleMask);
		if (hit.collider != null) {
			attackPos = hit.centroid;
			attackDir = (attackPos - pos);
			hitObstacle = true;
		}

		hitCollider.Enable();
		// hitDelay acts as seconds per unit here: with 0.1 and 4 units, the dash takes 0.4
		// seconds.
		float tweenDuration = hitDelay * attackDir.magnitude;
		attackTween = transform.DOMove(attackPos, tweenDuration).SetEase(Ease.Linear);
		chargeGuide.Reset();
		yield return attackTween.WaitForCompletion();
		attackTween = null;
		// One more physics step runs before the hit collider is turned off.
		yield return new WaitForFixedUpdate();
		hitCollider.Disable();
		interruptable = true;
		InterruptEffect();

		if (!noAttackOut) {
			// Attack_Out plays only after an unobstructed dash with that animation present;
			// otherwise Hit plays.
			PlayAnim(!hitObstacle && hasAttackOut ? "Attack_Out" : "Hit", false, false);
		}

		AddAnim("Idle", true);
		yield return WaitForAnim();
		AttackDone();

		yield break;
	}

	protected override void AttackInterrupted() {
		base.AttackInterrupted();
		chargeGuide.Reset();
		hitCollider.Disable();
		if (attackTween != null) {
			attackTween.Kill();
		}
	}

	/// <summary>
	/// Called by the passthrough HitCollider as well as the launch overlap above.
	/// </summary>
	public void OnHitColliderTriggerEnter2D(Collider2D collision) {
		Entity e = collision.GetComponent<Entity>();
		if (e != null) {
			e.Hit(this, DamageType.Default, damage);
		}
	}
}
