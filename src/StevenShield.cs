/*
 * A line-gesture skill that throws a shield along the drawn direction, damages every Entity
 * overlapping it where it stops, and hands one of them to Connie for a slash. Target only records
 * the gesture. Use starts the Throw coroutine, which circle-casts to find the stop point, tweens
 * the shield there, and calls ShieldImpact to hit targets and pick the slash target. The shield
 * object is created once in Awake and reused. Its collider is enabled only during a throw, and
 * throwRoutine blocks overlapping throws.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;

public class StevenShield : CharacterSkill
{
    public LayerMask hitMask;
    public int damage;
    public tk2dSpriteAnimator hitEffectPrefab;
    public GameObject shieldEffectPrefab;

    GameObject shieldEffect;
    Collider2D shieldCollider;
    Spine.Unity.SkeletonAnimation shieldEffectAnim;

    public AudioClip[] throwSnds;
    public AudioClip shieldBreakSnd;

    Connie connie;
    Coroutine throwRoutine;

    public override GestureShape Shape {
        get { return GestureShape.Line; }
    }

    public override bool AllowOutOfRange {
        get { return true; }
    }

    public override void Awake() {
        base.Awake();

        shieldEffect = Instantiate(shieldEffectPrefab);
        shieldEffectAnim = shieldEffect.GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        shieldCollider = shieldEffect.GetComponentInChildren<Collider2D>();
        shieldCollider.enabled = false;

        // Setting Shield_Hit and advancing it 5 seconds makes the idle shield start that far into
        // the animation instead of at its first frame.
        shieldEffectAnim.state.SetAnimation(0, "Shield_Hit", false);
        shieldEffectAnim.state.Update(5);
    }

    public void Start() {
        // Connie is fetched in Start. The as cast yields null if the stored entity is not a
        // Connie.
        connie = GM.C.Get(CharacterManager.Characters.Connie) as Connie;
    }

    public override bool Target(GestureData gData) {
        input = gData;
        // This returns false even for a final gesture; it only keeps the latest gesture data for
        // Use.
        return false;
    }

    public override Vector3 Use() {
        if (throwRoutine != null) {
            Debug.LogError("Error: Skill coroutine hasn't finished yet.");
            return Vector3.zero;
        }

        InProgress = true;
        // A zero-length line normalizes to a zero vector.
        Vector3 throwDir = (input.end - input.origin).normalized;
        if (throwRoutine == null) {
            throwRoutine = StartCoroutine(Throw(input, throwDir));
        }

        return throwDir;
    }

    private IEnumerator Throw (GestureData gData, Vector3 throwDir) {
        Vector3 throwStartPos = owner.pos;

        GM.S.PlayEffectOnce(throwSnds, 1);

        owner.PlayAnim("Attack", false, true);
        owner.AddAnim("Idle");
        yield return new WaitForSeconds(0.1f);

        // Make a circlecast to see if there's a target to hit, and set the speed to appropriate value
        RaycastHit2D hit = Physics2D.CircleCast(throwStartPos, 0.5f, throwDir, range, hitMask);
        Vector3 throwEndPos;
        if (hit.collider != null) {
            // Unlike the spear, the stop point is only 0.5 units, one cast radius, past the
            // centroid.
            throwEndPos = (Vector3)hit.centroid + throwDir * 0.5f;
            Debug.DrawLine(throwStartPos, throwStartPos + throwDir * hit.distance, Color.blue, 1);
        }
        else {
            throwEndPos = throwStartPos + throwDir * range;
            Debug.DrawLine(throwStartPos, throwStartPos + throwDir * range, Color.blue, 1);
        }

        // Launch the shield
        shieldCollider.enabled = true;
        shieldEffect.transform.position = throwStartPos;

        shieldEffectAnim.state.SetAnimation(0, "Shield_Throw", false);

        // Move the shield as far as the max throw distance, unless it hits a wall
        Tween tween = shieldEffect.transform.DOMove(throwEndPos, 0.1f).SetEase(Ease.OutCirc);
        yield return tween.WaitForCompletion();

        Vector3 connieHitPos;
        Entity connieSlashTarget = ShieldImpact(throwEndPos, 0.5f, out connieHitPos);
        if (connieSlashTarget != null) {
            gData.origin = throwStartPos;
            gData.end = connieHitPos;
            // Connie slashes only when ShieldImpact found an Entity with positive maxHealth.
            connie.UseSlash(connieSlashTarget);
        }

        shieldEffectAnim.state.SetAnimation(0, "Shield_Hit", false);
        GM.S.PlayEffectOnce(shieldBreakSnd, 1);

        yield return new WaitForSeconds(0.05f);
        // The collider stays enabled for only 0.05 s after impact.
        shieldCollider.enabled = false;

        InProgress = false;
        throwRoutine = null;
    }

    /// <summary>
    /// Every overlapping Entity is hit, but only entities with positive maxHealth can become
    /// Connie's target. Any Enemy beats any non-enemy, and within the same kind the collider centre
    /// nearest the shield wins. connieHitPos is the point on the shield rim facing that target, or
    /// the shield centre if nothing qualifies.
    /// </summary>
    Entity ShieldImpact (Vector3 shieldPos, float shieldRadius, out Vector3 connieHitPos) {
        connieHitPos = shieldPos;

        Entity connieTarget = null;
        // This distance only counts once connieTarget is set, because the first qualifying entity
        // is taken without comparing it.
        float closestTargetDist = 0;
        bool foundEnemy = false;

        Collider2D[] colliders = Physics2D.OverlapCircleAll(shieldPos, shieldRadius, hitMask);
        foreach (Collider2D c in colliders) {
            Entity hit = c.GetComponent<Entity>();
            if (hit != null) {
                Vector3 hitDist = c.bounds.center - shieldPos;
                // For example, with the shield at (0,0), a collider centre at (3,4) and a radius
                // of 0.5, hitDist has length 5 and hitPos is (0.3, 0.4).
                Vector3 hitPos = shieldPos + hitDist.normalized * shieldRadius;
                ShieldHit(hit, hitPos);

                bool isClosestTarget = false;

                // Entities whose maxHealth is 0 or less still take the shield hit, but they are
                // never slashed.
                if (hit.maxHealth > 0) {
                    // No slash target yet, use this one
                    if (connieTarget == null) {
                        isClosestTarget = true;
                        foundEnemy = hit is Enemy;
                    }

                    else {
                        // If we hit an enemy, make sure we slash the enemy first
                        if (hit is Enemy) {
                            // We already found an enemy, check if it's the closest one
                            if (foundEnemy) {
                                // Use this hit position as Connie's slash position
                                if (hitDist.magnitude < closestTargetDist) {
                                    isClosestTarget = true;
                                }                            
                            }
                            // This is our first enemy, set this enemy as our target with this position
                            else {
                                isClosestTarget = true;
                                foundEnemy = true;
                            }
                        }
                        else {
                            // With no enemy found, the closest target so far is Connie's target
                            if (!foundEnemy && hitDist.magnitude < closestTargetDist) {
                                isClosestTarget = true;
                            }                                
                        }
                    }
                }

                // Register the new connie target
                if (isClosestTarget) {
                    connieTarget = hit;
                    connieHitPos = hitPos;
                    closestTargetDist = hitDist.magnitude;
                }
            }
        }

        return connieTarget;
    }

    void ShieldHit (Entity hitEntity, Vector3 hitPos) {
        // Every hit uses DamageType.Shield, and its effect destroys itself when its animation
        // completes.
        hitEntity.Hit(owner, DamageType.Shield, damage);
        tk2dSpriteAnimator effectAnim = Instantiate(hitEffectPrefab);
        effectAnim.transform.position = hitPos;
        effectAnim.AnimationCompleted += (animator, clip) => { Destroy(animator.gameObject); };
    }
}
