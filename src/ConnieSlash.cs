/*
 * Runs a chain of up to three dashing slashes against queued targets, then sends the character
 * back to Steven. AddTarget fills a queue capped at three. Use faces the first target and starts
 * AttackRoutine, which keeps dequeuing for as long as a new target arrives within 0.5 s of the
 * previous dash. Each Dash moves the owner to the target's edge, shortened by range and walls,
 * clears grass along the way and ends in Slash, which hits colliders at and across the end point.
 * The owner's collider stays off for the whole chain and the return.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ConnieSlash : CharacterSkill {
	public LayerMask hitMask;
	public LayerMask obstacleMask;

	public int damage;
	public float knockback;

	public CircleCollider2D grassClearArea;

	public AudioClip dashSnd;
	public AudioClip[] attackSnds;
	public AudioClip[] attackJumpSnds;

	public tk2dSpriteAnimator hitEffectPrefab;

	/// <summary>
	/// The capacity of 3 matches the chain length; AddTarget enforces the actual cap.
	/// </summary>
	readonly Queue<Entity> targetQueue = new Queue<Entity>(3);
	Entity lastTarget;

	CharacterEntity steven;

	public override GestureShape Shape {
		get { return GestureShape.Line; }
	}

	public override void Awake() {
		base.Awake();

		grassClearArea.enabled = false;
	}

	public void Start() {
		steven = GM.C.Get(CharacterManager.Characters.Steven);
	}

	public override bool InRange() {
		// Always in range, because Dash clamps each move to range itself.
		return true;
	}

	public override Vector3 Use() {
		// Use expects AddTarget to have queued at least one entity, since Peek throws on an empty
		// queue.
		Vector3 tapDir = (targetQueue.Peek().pos - owner.pos).normalized;

		StartCoroutine(AttackRoutine());

		return tapDir;
	}

	public void AddTarget(Entity attackTarget) {
		if (targetQueue.Count >= 3) return;

		targetQueue.Enqueue(attackTarget);
	}

	IEnumerator AttackRoutine() {
		InProgress = true;
		owner.col.enabled = false;

		int attackCount = 0;
		float delayTimer = 0.5f;

		// Each pass waits up to 0.5 s for a target, and the chain ends early if the queue is still
		// empty by then. The timer resets after every dash.
		while (attackCount < 3) {
			if (targetQueue.Count == 0) {
				if (delayTimer > 0) {
					delayTimer -= Time.deltaTime;
					yield return 0;
					continue;
				} else {
					break;
				}
			}

			lastTarget = targetQueue.Dequeue();
			attackCount++;

			yield return StartCoroutine(Dash(lastTarget, attackCount));

			delayTimer = 0.5f;
		}

		yield return new WaitForSeconds(0.2f);

		Vector3 dashBackDir = (steven.pos - owner.pos).normalized;
		owner.PlayAnim("Dash", false, false);
		owner.Facing = dashBackDir;

		GM.S.PlayEffectOnce(dashSnd);

		// The target point is followDistance past Steven along the line from the owner, on
		// Steven's far side.
		var dashBackTween = owner.transform.DOMove(steven.pos + dashBackDir * owner.followDistance, 0.3f).SetEase(Ease.OutQuad);
		yield return dashBackTween.WaitForCompletion();

		owner.col.enabled = true;

		yield return new WaitForSeconds(0.2f);

		lastTarget = null;
		// Targets queued during the return are discarded.
		targetQueue.Clear();

		InProgress = false;
	}

	IEnumerator Dash(Entity dashTarget, int attackNum) {
		Vector3 startPos = owner.pos;
		CircleCollider2D circleCol = dashTarget.col as CircleCollider2D;
		Vector3 dashDir;

		Vector3 endPos;
		if (circleCol != null) {
			dashDir = dashTarget.pos - startPos;
			// Circles stop short by their radius so the dash ends at the edge: a target 5 away
			// with radius 1 gives a 4-unit dash.
			dashDir -= dashDir.normalized * circleCol.radius;
			endPos = startPos + dashDir;
		} else {
			endPos = dashTarget.col.bounds.ClosestPoint(startPos);
			dashDir = endPos - startPos;
		}
		// Dashes longer than range are cut to range in the same direction.
		if (dashDir.magnitude > range) {
			dashDir = Vector3.ClampMagnitude(dashDir, range);
			endPos = startPos + dashDir;
		}

		owner.Facing = dashDir;
		dashDir.Normalize();

		// The third attack plays at normal speed with a 0.6 s move; the first two run at double
		// speed, so each move takes 0.2 / 2 = 0.1 s.
		float attackTimeScale = 2.0f;
		if (attackNum == 3) attackTimeScale = 1.0f;

		if (attackNum == 3) {
			GM.S.PlayEffectOnce(attackJumpSnds);
		} else {
			GM.S.PlayEffectOnce(attackSnds);
		}
		owner.AnimTimeScale = attackTimeScale;
		owner.PlayAnim("Attack" + attackNum, false, true);

		// Collision checks to prevent clipping into walls
		RaycastHit2D hit = Physics2D.Linecast(startPos, endPos, obstacleMask);
		// The target's own collider is not treated as a wall. Any other obstacle moves the end
		// back to owner.radius before the hit point.
		if (hit.collider != null && hit.collider != dashTarget.col) {
			endPos = hit.point;
			endPos -= dashDir.normalized * owner.radius;
		}

		// The grass-clearing circle is placed once, half its radius ahead of the owner along the
		// dash.
		grassClearArea.transform.position = owner.pos + dashDir * (grassClearArea.radius / 2.0f);
		grassClearArea.enabled = true;

		// The owner stops 0.3 short of endPos while the slash is centered 0.3 past it, which puts
		// the slash 0.6 ahead of where the owner stops.
		var tween = owner.transform.DOMove(endPos - dashDir * 0.3f, (0.2f + (attackNum == 3 ? 0.4f : 0)) / attackTimeScale).SetEase(Ease.OutCubic);
		yield return tween.WaitForCompletion();

		Slash(endPos + dashDir * 0.3f, dashDir);

		yield return new WaitForSeconds(0.2f / attackTimeScale);

		owner.AnimTimeScale = 1.0f;
		grassClearArea.enabled = false;
	}

	void Slash(Vector3 hitPos, Vector3 direction) {
		// calcA and calcB lie 0.6 to either side of the hit point, at right angles to the
		// direction in the XY plane, and form a 1.2-unit slash line.
		Vector3 calcA = (hitPos + (Vector3.Cross(direction, Vector3.forward).normalized * 0.6f));
		Vector3 calcB = (hitPos - (Vector3.Cross(direction, Vector3.forward).normalized * 0.6f));

		HashSet<Collider2D> hits = new HashSet<Collider2D>();
		hits.UnionWith(Physics2D.OverlapPointAll(hitPos, hitMask));
		// The line is cast both ways and merged with the point overlap into a set, so each
		// collider is hit at most once.
		hits.UnionWith(Physics2D.LinecastAll(calcA, calcB, hitMask).Select(hit => hit.collider));
		hits.UnionWith(Physics2D.LinecastAll(calcB, calcA, hitMask).Select(hit => hit.collider));

		foreach (Collider2D col in hits) {
			SlashHit(col, direction);
		}

		if (hits.Count > 0) GM.Z.ScreenPunch(0.1f, direction);
	}

	void SlashHit(Collider2D hitCollider, Vector3 hitDirection) {
		Entity hitEntity = hitCollider.GetComponent<Entity>();
		if (hitEntity != null) {
			hitEntity.Hit(owner, DamageType.Default, damage, hitDirection * knockback);

			// Slash visual effect
			var hitEffect = Instantiate(hitEffectPrefab);
			hitEffect.transform.position = hitCollider.bounds.center;
			// Each effect destroys its own object when its animation finishes.
			hitEffect.AnimationCompleted += (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip) => {
				Destroy(animator.gameObject);
			};
		}
	}
}
