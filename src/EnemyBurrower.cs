/*
 * A burrowing enemy that digs down on entering Attacking and fires a straight beam toward the
 * target from underground, shown beforehand by a laser guide. It digs back up on exit. While
 * burrowed it takes no damage; a Smash or Pull hit dazes it into Scanning for 3 seconds, where it
 * wanders to random points on the node's perimeter before burrowing again. Poofing kills it
 * outright.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using Spine.Unity;

public class EnemyBurrower : Enemy {
	[Header("Burrower Properties")]
	public SkeletonAnimation beam;
	public ArrowGuide laserGuidePrefab;
	ArrowGuide laserGuide;

	bool burrowed = false;

	[Header("Burrower Sounds")]
	public AudioClip burrowSnd;
	public AudioClip uprootSnd;


	public override void Start() {
		base.Start();

		// Applied after the base adjustment, so a prefab speed of 4 becomes 1 and then 2.
		pathing.speed *= 2;

		laserGuide = Instantiate(laserGuidePrefab);
		laserGuide.Init(guideColor);
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		// Burrowed hits never reach base.Hit, so they deal no damage; other damage types are
		// ignored entirely.
		if (burrowed) {
			if (type == DamageType.Smash || type == DamageType.Pull) {
				dazedTimer = 3;
				fsm.ChangeState(States.Scanning);
			}
		} else {
			base.Hit(source, type, value, knockback);
		}
	}

	float dazedTimer;
	float dazedScurryTimer;
	public void Scanning_Enter() {
		PlayAnim("Walk", true);
		pathing.canMove = true;
		pathing.canSearch = true;
		pathing.allowPartial = true;
		dazedScurryTimer = -1;
	}

	public void Scanning_Update() {
		dazedScurryTimer -= Time.deltaTime;
		// The initial −1 picks a target at once; after that a new point is chosen each second or
		// whenever the last waypoint is reached.
		if (dazedScurryTimer < 0 || pathing.OnLastWaypoint) {
			dazedScurryTimer = 1;
			pathing.TargetPos = GM.Z.CurrentNode.NodeRect.RandomPerimeterPoint();
		}

		dazedTimer -= Time.deltaTime;
		if (dazedTimer < 0) {
			fsm.ChangeState(States.Attacking);
		}
	}

	public void Scanning_Exit() {
		pathing.allowPartial = false;
	}

	public override IEnumerator Attacking_Enter() {
		StopPathing();
		burrowed = true;
		GM.S.PlayEffectOnce(burrowSnd);
		PlayAnim("DigDown", false, false);
		yield return WaitForAnim();
		PlayAnim("Idle", true, false);
		yield return base.Attacking_Enter();
		// Targeting starts only after the dig-down animation finishes.
		attackTarget = GM.C.Get(CharacterManager.Characters.Steven);
	}

	public override void Attacking_Update() {
		Attacking_UpdateTarget();
		// Unlike the base class, a missing target doesn't go Idle; the burrower just waits.
		if (attackTarget == null) {
			return;
		}

		if (attackRoutine != null) {
			return;
		}

		attackTimer -= Time.deltaTime;

		Vector3 diff = attackTarget.pos - tr.position;
		if (diff.magnitude > range + hitRange) {
			return;
		}

		if (attackTimer < 0) {
			attackRoutine = StartCoroutine(AttackRoutine(attackTarget));
		}
	}

	protected override IEnumerator AttackRoutine(Entity target) {
		Vector3 attackPos = target.pos;
		Vector3 attackDir = attackPos - pos;
		// The beam always reaches exactly range in the target's direction, however near the target
		// is.
		attackPos = pos + attackDir.normalized * range;
		attackDir = attackPos - pos;

		Facing = attackDir;
		laserGuide.transform.position = pos + Vector3.down * 0.5f;
		laserGuide.targetRotation = Quaternion.FromToRotation(Vector3.left, attackDir);
		laserGuide.TweenTo(range / 2, hitDelay);

		beam.transform.rotation = Quaternion.FromToRotation(Vector3.right, attackDir);
		beam.state.SetAnimation(0, "Attack", false);

		PlayInterruptableEffect(attackSnd);
		PlayAnim("Attack", true, false);
		// A fixed 1.13 seconds passes before the cast, regardless of hitWindup.
		yield return new WaitForSeconds(1.13f);
		laserGuide.Reset();

		// Hits every Entity on hitMask along a band of radius hitRange reaching range units toward
		// the target.
		RaycastHit2D[] hits = Physics2D.CircleCastAll(pos, hitRange, attackDir, range, hitMask);
		Debug.DrawRay(pos, attackDir.normalized * range, Color.magenta, 3);
		foreach (RaycastHit2D c in hits) {
			Entity e = c.collider.GetComponent<Entity>();
			if (e != null) {
				e.Hit(this, DamageType.Default, damage);
			}
		}

		yield return WaitForAnim();

		PlayAnim("Idle", true, false);
		yield return new WaitForSeconds(1);

		AttackDone();
	}

	protected override void AttackInterrupted() {
		base.AttackInterrupted();
		// Advancing the beam by 10 seconds runs its animation past its end.
		beam.Update(10);
		laserGuide.Reset();
	}

	public override IEnumerator Attacking_Exit() {
		yield return base.Attacking_Exit();
		GM.S.PlayEffectOnce(uprootSnd);
		PlayAnim("DigUp", false, false);
		yield return WaitForAnim();
		// burrowed stays true until DigUp finishes, so Smash or Pull hits during it still daze.
		burrowed = false;
	}

	public override void Poofed_Enter() {
		Death();
	}
}
