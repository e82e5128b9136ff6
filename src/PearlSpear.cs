/*
 * A pull-back gesture skill that throws a spear. While the gesture is drawn, Target sizes and
 * rotates an arrow guide from the drag and sets where the owner should move. On release, Use
 * starts the Throw coroutine. That coroutine plays the throw animation, circle-casts for the first
 * hit and tweens the spear to that hit or to full range, while the projectile reports contacts
 * back through SpearHit. The spear and both guides are created once in Awake and reused on every
 * throw. A non-null throwRoutine blocks a second throw until the first has finished.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class PearlSpear : CharacterSkill
{
    /// <summary>
    /// Target moves the owner to the gesture origin minus this offset, and Throw launches from the
    /// owner plus the offset, so the spear starts at the point the player pulled from.
    /// </summary>
    readonly Vector3 spearOffset = new Vector3(0, 1, 0);

    public float throwRange;
    public LayerMask hitMask;
    public int damage;
    public AudioClip[] throwSnds;

    public ArrowGuide spearGuidePrefab;
    ArrowGuide spearGuide;

    public MoveGuide moveGuidePrefab;
    MoveGuide moveGuide;

    public tk2dSpriteAnimator hitEffectPrefab;

    public PearlSpearProjectile spearPrefab;
    PearlSpearProjectile spear;

    Coroutine throwRoutine;

    public override GestureShape Shape {
        get { return GestureShape.PullBack; }
    }

    public override bool AllowOutOfRange {
        get { return true; }
    }

    public override void Awake() {
        base.Awake();

        spear = Instantiate(spearPrefab);
        spear.gameObject.SetActive(false);

        spearGuide = Instantiate(spearGuidePrefab);
        spearGuide.Init(GestureDetect.pearlColor);

        moveGuide = Instantiate(moveGuidePrefab);
        moveGuide.Init(GestureDetect.pearlColor);
    }

    public override bool Target(GestureData gData) {
        if (spearGuide.gameObject.activeSelf) {
            spearGuide.transform.position = gData.origin;
        }

        Vector3 vector = gData.origin - gData.end;
        // Maps the drag length onto 0..1. Drags of 0.5 units or less give 0 and reset the guide,
        // and drags of 2.5 units or more give 1. For example, a 1.5-unit drag gives (1.5 - 0.5) /
        // 2 = 0.5, which makes a guide size of 2.5.
        float length = Mathf.Clamp01((vector.magnitude - 0.5f) / 2f);
        if (length > 0) {
            spearGuide.targetSize = length * 5f;
            spearGuide.targetRotation = Quaternion.FromToRotation(Vector3.left, vector);
        } else {
            spearGuide.Reset();
        }

        input = gData;
        MoveToPos = gData.origin - spearOffset;

        if (gData.final) {
            moveGuide.Play(gData.origin-spearOffset);
        }

        return gData.final;
    }

    public override void Cancel() {
        spearGuide.Reset();
    }

    public override Vector3 Use() {
        if (throwRoutine != null) {
            Debug.LogError("Error: Skill coroutine hasn't finished yet.");
            return Vector3.zero;
        }

        InProgress = true;
        spearGuide.Reset();

        Vector3 vector = input.origin - input.end;
        // A drag of 0.5 units or less does not throw, so InProgress is cleared at once, but the
        // raw vector is still returned.
        if (vector.magnitude > 0.5f) {
            throwRoutine = StartCoroutine(Throw(vector.normalized));
        } else {
            InProgress = false;
        }

        return vector;
    }

    IEnumerator Throw(Vector3 throwDir) {
        Vector3 throwStartPos = owner.pos + spearOffset;
        owner.PlayAnim("Throw", false, true);
        owner.AddAnim("Idle");

        GM.S.PlayEffectOnce(throwSnds, 1);
        yield return new WaitForSeconds(0.45f);

        // Make a circlecast to see if there's a target to hit, and set the speed to appropriate value
        RaycastHit2D hit = Physics2D.CircleCast(throwStartPos, 0.5f, throwDir, throwRange, hitMask);
        Vector3 throwEndPos;
        if (hit.collider != null) {
            // On a hit, the end point is pushed 1 unit, twice the 0.5 cast radius, past the cast
            // centroid so the spear carries into the target.
            throwEndPos = (Vector3)hit.centroid + throwDir * 0.5f * 2;
        }
        else {
            throwEndPos = throwStartPos + throwDir * throwRange;
        }

        float dist = Vector3.Distance(throwStartPos, throwEndPos);
        // Flight time scales with distance so the spear moves at a constant speed. A full-range
        // throw takes 0.4 s, and a throw to half range takes 0.2 s.
        float tweenTime = 0.4f * dist / throwRange;

        // Launch the spear
        spear.gameObject.SetActive(true);
        // The projectile calls SpearHit for each trigger it enters while it flies.
        spear.Launch(throwStartPos, Vector3.Normalize(throwEndPos - throwStartPos), SpearHit);

        // Move the spear as far as the max throw distance, unless it hits a wall
        Tween tween = spear.transform.DOMove(throwEndPos, tweenTime).SetEase(Ease.Linear);
        yield return tween.WaitForCompletion();

        // PunchRotation on impact
        tween = spear.transform.DOPunchRotation(Vector3.back * 10, 0.3f, 10, 1f);
        yield return tween.WaitForCompletion();
        spear.gameObject.SetActive(false);

        // Subtracting tweenTime makes flight, punch and wait add up to the same total for any
        // distance. For example, 0.2 + 0.3 + 0.6 = 1.1 s after launch before InProgress clears.
        yield return new WaitForSeconds(0.8f - tweenTime);
        InProgress = false;
        throwRoutine = null;
    }

    /// <summary>
    /// Only colliders that carry an Entity take damage. The damage type is whatever element the
    /// projectile holds at that moment, and each hit spawns an effect that destroys itself when its
    /// animation completes.
    /// </summary>
    void SpearHit (Collider2D hitCollider, DamageType damageType) {
        Entity hitEntity = hitCollider.GetComponent<Entity>();
        if (hitEntity != null) {
            hitEntity.Hit(owner, damageType, damage);

            tk2dSpriteAnimator effectAnim = Instantiate(hitEffectPrefab);
            effectAnim.transform.position = hitCollider.bounds.center;
            effectAnim.AnimationCompleted += (animator, clip) => { Destroy(animator.gameObject); };
        }
    }
}
