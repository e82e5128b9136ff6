/*
 * Keeps an entity's health and reacts to hits, death and resets, using components looked up once
 * in Awake. Hit tells every attached EntityBehavior first, then heals or damages. Damage that
 * brings health to zero runs Death, which turns the behaviors off, disables the collider and
 * refreshes the pathfinding graph around it, detaches the death effects and destroys the object.
 * Spawn parent, position and renderer offset are saved in Awake so the Reset methods can restore
 * them.
 */
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class Entity : MonoBehaviour {
    [Header("Entity Properties")] public int maxHealth;
    public AudioClip[] deathSnds;

    public ParticleSystem deathParticles;
    public tk2dSpriteAnimator deathAnim;
    /// <summary>
    /// Set true in Awake; when false, Death skips sounds, particles and animation but still
    /// destroys the object.
    /// </summary>
    public bool deathEffectsEnabled { get; set; }

    public tk2dSprite[] spSecondary;

    protected EntityBehavior[] behaviors;

    protected int health;
    /// <summary>
    /// Damage and Heal read and write through this property, so an override sees every change.
    /// </summary>
    public virtual int Health { get { return health; } set { health = value; } }

    protected Tween interactFlashTween;

    protected Transform tr;
    protected Rigidbody2D rb;
    private CircleCollider2D ccol;
    private BoxCollider2D bcol;
    /// <summary>
    /// Prefers the circle collider, falls back to the box collider, and is null when neither
    /// exists.
    /// </summary>
    public Collider2D col { get { return ccol != null ? ccol : (Collider2D)bcol; } }
    protected Renderer r;
    protected ZoneObject zo;
    protected tk2dSprite sp;
    protected SkeletonAnimation skAnim;

    public Vector3 pos { get { return tr.position; } }
    /// <summary>
    /// Box-only entities report 0 here.
    /// </summary>
    public float radius { get { return ccol != null ? ccol.radius : 0f; } }
    public Transform spTransform { get { return skAnim != null ? skAnim.transform : sp.transform; } }

    protected Transform spawnParent;
    protected Vector3 spawnPos;
    protected Vector3 rSpawnPos;
    private readonly Quaternion DEFAULT_SP_ROTATION = Quaternion.Euler(-25f, 0f, 0f);

    private Color _spColor = Color.white;
    /// <summary>
    /// Tints the Spine skeleton if there is one, otherwise the tk2d sprite, and in both cases every
    /// secondary sprite.
    /// </summary>
    public Color spColor {
        get { return _spColor; }
        set {
            _spColor = value;

            if (skAnim != null) {
                skAnim.skeleton.SetColor(value);
            } else if (sp != null) {
                sp.color = value;
            }

            for (int i = 0; i < spSecondary.Length; i++) {
                spSecondary[i].color = value;
            }
        }
    }
    public bool inCurrentNode { get { return zo.inCurrentNode; } }

    /*
        MonoBehaviour
    */
    public virtual void Awake() {
        // GetComponentInChildren checks this GameObject before its children, so this finds the
        // object's own transform.
        tr = GetComponentInChildren<Transform>();
        r = GetComponentInChildren<Renderer>();
        rb = GetComponentInChildren<Rigidbody2D>();
        ccol = GetComponentInChildren<CircleCollider2D>();
        bcol = GetComponentInChildren<BoxCollider2D>();
        zo = GetComponentInChildren<ZoneObject>();

        // Unlike the lookups around it, behaviors are only collected from this GameObject, not
        // from its children.
        behaviors = GetComponents<EntityBehavior>();

        sp = GetComponentInChildren<tk2dSprite>();
        skAnim = GetComponentInChildren<SkeletonAnimation>();

        // Goes to grey and back in two 0.1 s loops, about 0.2 s in all; auto-kill is off so
        // InteractFlash can replay it, and it starts paused.
        interactFlashTween = this.DOColor(Color.grey, 0.1f).SetEase(Ease.InCubic).SetLoops(2, LoopType.Yoyo).SetAutoKill(false);
        interactFlashTween.Pause();
        deathEffectsEnabled = true;

        // Captured before anything moves the entity; ResetPosition restores these values.
        spawnParent = tr.parent;
        spawnPos = tr.position;
        if (r != null) rSpawnPos = r.transform.localPosition;

        // Written to the field, so an overridden Health setter is not called at spawn.
        health = maxHealth;
    }

    /*
        Hit (+ derived methods)
     */
    public virtual void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
        for (int i = 0; i < behaviors.Length; i++) {
            behaviors[i].Hit(source, type, value);
        }

        if (type == DamageType.Heal) {
            Heal(value);
        } else {
            Damage(source, type, value, type == DamageType.Taunt);
        }
    }

    protected virtual void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false) {
        // A dead entity ignores further damage, so Death is not reached a second time from here.
        if (Health <= 0)
            return;

        // Health 3 and dmg 5 give -2, which is clamped to 0 before Death runs.
        Health -= dmg;

        if (Health <= 0) {
            Health = 0;
            Death();
        } else {
            InteractFlash();
        }
    }

    /// <summary>
    /// Capped at maxHealth: with max 10, health 8 and h 5, only the missing 2 are added. A dead
    /// entity cannot be healed.
    /// </summary>
    protected void Heal(int h) {
        if (Health <= 0)
            return;

        int missingHealth = maxHealth - Health;
        Health += Mathf.Min(h, missingHealth);
    }

    private void DisableEntityBehaviors() {
        foreach(EntityBehavior e in behaviors) {
            e.enabled = false;
        }
    }

    public virtual void Death() {
        DisableEntityBehaviors();
        // The collider is disabled and the graph refreshed before Destroy removes the object.
        UpdateAstarBounds(col, false);

        if (deathEffectsEnabled) {
            GM.S.PlayEffectOnce(deathSnds);

            if (deathParticles != null) {
                // Unparenting keeps the effect alive after this GameObject is destroyed; Clear
                // drops leftover particles before replaying.
                deathParticles.transform.SetParent(null);
                deathParticles.gameObject.AddComponent<AutoDestroyParticleSystem>();
                deathParticles.Clear();
                deathParticles.Play();
            }

            if (deathAnim != null) {
                deathAnim.transform.SetParent(null);
                // Resets any tint so the death animation plays at full colour.
                deathAnim.Sprite.color = Color.white;
                deathAnim.gameObject.AddComponent<AutoDestroySpriteAnim>();
                deathAnim.Play();
            }
        }

        Destroy(this.gameObject);
    }
    /*
        Public Methods
    */
    public static void UpdateAstarBounds(Collider2D coll, bool targetColliderState) {
        // Only colliders on a layer in the A* mask affect the graph.
        if (coll == null || GM.Z.astarMask.IsInLayerMask(coll.gameObject.layer) == false)
            return;

        if (targetColliderState == true) {
            coll.enabled = true;
            // In both branches the bounds are read while the collider is enabled.
            var b = coll.bounds;
            // Extents are half-sizes, so doubling a 1×1 box gives a 2×2 update area around the
            // same centre.
            b.extents *= 2f;
            GM.Z.astar.UpdateGraphs(b);
        } else {
            var b = coll.bounds;
            coll.enabled = false;
            b.extents *= 2f;
            GM.Z.astar.UpdateGraphs(b);
        }
    }

    public void ResetParent() {
        tr.SetParent(spawnParent);
    }

    public void ResetPosition() {
        ResetParent();

        // The renderer's local offset is restored separately because it may sit on a child.
        tr.position = spawnPos;
        if (r != null) r.transform.localPosition = rSpawnPos;

        ResetRotation();

        col.enabled = true;
    }

    public void ResetRotation() {
        transform.rotation = Quaternion.identity;
        transform.localScale = Vector3.one;
        // Root rotation and scale are cleared while the sprite keeps its -25° tilt about X.
        spTransform.localRotation = DEFAULT_SP_ROTATION;
    }

    public void InteractFlash() {
        // Restart replays from the start, so each new hit restarts the flash.
        interactFlashTween.Restart();
    }
}
