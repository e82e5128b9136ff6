/*
 * Delivers a delayed area smash at a gesture point. On a final gesture Target fades in a circle
 * guide. Use clamps the point to range from the owner and starts SmashRoutine, which waits
 * hitDelay, damages every Entity within a range-radius circle there, shakes the screen and plays
 * the slam effect. smashRoutine blocks reuse until the routine ends or Interrupt stops it.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class GarnetSmash : CharacterSkill {
	public LayerMask smashMask;
	public int damage;
	public float hitDelay;

	public AudioClip[] smashSnds;

	public CircleGuide smashGuidePrefab;
	public Color guideColor;
	CircleGuide smashGuide;

	public Spine.Unity.SkeletonAnimation smashAoEPrefab;
	Spine.Unity.SkeletonAnimation smashAoE;

	Entity smashTarget;
	Vector3 smashTargetClosestPoint;

	Coroutine smashRoutine;

	public override GestureShape Shape {
		get { return GestureShape.Unknown; }
	}

	public override bool AllowOutOfRange {
		get { return true; }
	}

	public override void Awake() {
		base.Awake();

		smashGuide = Instantiate(smashGuidePrefab);
		smashGuide.Init(range, hitDelay, guideColor);

		smashAoE = Instantiate(smashAoEPrefab);
		smashAoE.state.Update(10);
	}

	public override bool Target(GestureData gData) {
		if (gData.final) {
			smashGuide.FadeIn(gData.origin);
		}

		return base.Target(gData);
	}

	public override void Cancel() {
		smashGuide.FadeOut();
	}

	public override Vector3 Use() {
		if (smashRoutine != null) {
			Debug.LogError("Error: Skill coroutine hasn't finished yet.");
			return Vector3.zero;
		}

		InProgress = true;

		Vector3 dir = input.origin - owner.pos;
		if (!InRange()) {
			// A point out of range is pulled onto the range circle: with range 3, a point 5 away
			// ends 3 away in the same direction. The returned dir stays unclamped.
			input.origin = owner.pos + dir.normalized * range;
		}

		smashRoutine = StartCoroutine(SmashRoutine());

		return dir;
	}

	IEnumerator SmashRoutine() {
		owner.PlayAnim("Smash", true, false);

		GM.S.PlayEffectOnce(smashSnds);

		smashGuide.Play(input.origin);
		yield return new WaitForSeconds(hitDelay);

		// The hit radius equals range, the same value the guide was given in Awake.
		Collider2D[] smashHits = Physics2D.OverlapCircleAll(input.origin, range, smashMask);
		foreach (Collider2D col in smashHits) {
			Entity hitEntity = col.GetComponent<Entity>();
			if (hitEntity != null) {
				hitEntity.Hit(owner, DamageType.Smash, damage);
			}
		}

		// Screen shake & smash effect
		GM.Z.ScreenShake(0.2f);

		smashAoE.transform.position = input.origin;
		smashAoE.state.SetAnimation(0, "Slam", false);

		yield return owner.WaitForAnim();
		
		InProgress = false;
		smashRoutine = null;
	}

	public override void Interrupt() {
		if (smashRoutine != null) StopCoroutine(smashRoutine);
		smashGuide.Interrupt();

		// Clearing smashRoutine lets Use start a new smash after an interruption.
		InProgress = false;
		smashRoutine = null;
	}
}
