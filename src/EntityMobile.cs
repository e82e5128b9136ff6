/*
 * Adds movement, sound and Spine animation to Entity. Start spawns the pathing child from
 * movementPrefab and takes its Seeker. It adds an AudioSource registered with GM.S, which
 * OnDestroy unregisters. Start also sizes the raycast modifier to the collider radius. Hits apply
 * knockback after base damage, with a shape cast so obstacles stop it. Damage adds hit sounds. One
 * AudioSource plays interruptable effects, and animation helpers and waits work on track 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Spine.Unity;

public class EntityMobile : Entity {
    [Header("Movement Properties")]
    public PathingRigidbodyLerp movementPrefab;
    public Vector3 Facing { get; set; }
    /// <summary>
    /// When true, MoveAnimation plays Idle even while a path exists.
    /// </summary>
    protected bool walkIsIdle;

    [Header("Entity Mobile Sounds")]
    public AudioClip[] hitSnds;

    protected PathingRigidbodyLerp pathing;
    protected Seeker seeker;

    protected AudioSource effectSrc;

    /*
        MonoBehaviour
    */
    public virtual void Start() {
        pathing = this.AddChildPrefab(movementPrefab);
        pathing.TargetPos = transform.position;
        seeker = pathing.GetComponent<Seeker>();
        effectSrc = gameObject.AddComponent<AudioSource>();
        GM.S.AddLoopSource(effectSrc);

        Facing = Vector3.right;

        var ray = pathing.GetComponent<Pathfinding.Raycast2DModifier>();
        float r = radius;
        // A box-only entity has radius 0 and uses a thin raycast.
        if (r > 0f) {
            ray.thickRaycast = true;
            ray.thickRaycastRadius = r;
        } else {
            ray.thickRaycast = false;
        }
    }

    /*
        Public methods
    */
    public void StopPathing() {
        // Clears velocity and turns off both searching and moving; nothing here turns them back
        // on.
        rb.velocity = Vector2.zero;
        pathing.canSearch = false;
        pathing.canMove = false;
    }

    public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
        base.Hit(source, type, value, knockback);

        // Only a surviving entity is knocked back.
        if (Health > 0 && knockback != null) {
            var kb = knockback.Value;

            var results = new RaycastHit2D[1];
            // Casts the body's shape along kb for its full length and keeps only the first hit.
            // Knockback (2,0) with a wall 1.2 away stops at the contact position instead of moving
            // 2.
            int hits = rb.Cast(kb, results, kb.magnitude);

            if (hits > 0)
                rb.MovePosition(results[0].centroid);
            else
                rb.MovePosition(rb.position + (Vector2)kb);
        }
    }

    protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride = false) {
        base.Damage(source, type, dmg);

        // Sounds play only on positive damage that leaves the entity alive and is not a Taunt.
        if (Health > 0 && dmg > 0 && soundOverride == false) {
            GM.S.PlayEffectOnce(GM.S.Lib.hit, 0.5f);
            GM.S.PlayEffectOnce(hitSnds);
        }
    }

    /* 
        Effects methods
    */

    public virtual void PlayInterruptableEffect(AudioClip[] snds, bool loop = false, float volumePercent = 1f) {
        if (snds == null || snds.Length == 0)
            return;

        // The integer Range excludes its max, so three clips give index 0, 1 or 2.
        PlayInterruptableEffect(snds[UnityEngine.Random.Range(0, snds.Length)], loop, volumePercent);
    }

    public virtual void PlayInterruptableEffect(AudioClip snd, bool loop = false, float volumePercent = 1f) {
        if (snd == null)
            return;

        // Volume is scaled by the global effect volume: 0.8 global at 0.5 gives 0.4. A fade from
        // InterruptEffect still running is killed first.
        effectSrc.DOKill();
        effectSrc.volume = GM.S.effectVolume * volumePercent;
        effectSrc.loop = loop;
        // Replacing the clip and calling Play cuts off whatever effect was playing.
        effectSrc.clip = snd;
        effectSrc.Play();
    }

    public virtual void InterruptEffect() {
        // Only fades the volume to 0 over 0.1 s; the clip keeps playing until the next
        // PlayInterruptableEffect resets the volume.
        effectSrc.DOFade(0f, 0.1f);
    }

    /* Animation methods */

    public virtual void PlayAnim(string anim, bool loop = true, bool reset = false, bool playbackBackwards = false) {
        // Without reset, an animation already set is not restarted, so MoveAnimation can run every
        // frame.
        if (reset ||skAnim.AnimationName != anim)
            skAnim.state.SetAnimation(0, anim, loop).Reverse = playbackBackwards;
    }

    public virtual void AddAnim(string anim, bool loop = true) {
        // Queues after the current entry on track 0 with zero delay.
        skAnim.state.AddAnimation(0, anim, loop, 0);
    }

    protected void MoveAnimation() {
        if (pathing.HasPath && !walkIsIdle) {
            PlayAnim("Walk");
        } else {
            PlayAnim("Idle");
        }
    }

    public YieldInstruction WaitForAnim() {
        return StartCoroutine(WaitForAnimRoutine());
    }

    private IEnumerator WaitForAnimRoutine() {
        var currentAnim = skAnim.state.GetCurrent(0).Animation;

        // Waits frame by frame until the entry completes once or a different animation takes track
        // 0.
        while (!skAnim.state.GetCurrent(0).IsComplete && skAnim.state.GetCurrent(0).Animation == currentAnim) {
            yield return 0;
        }
    }

    public YieldInstruction WaitForAnimTime(float t) {
        return StartCoroutine(WaitForAnimTimeRoutine(t));
    }

    /// <summary>
    /// t is the entry's track time in seconds.
    /// </summary>
    private IEnumerator WaitForAnimTimeRoutine(float t) {
        var track = skAnim.state.GetCurrent(0);

        // Ends when the entry found at start reaches t or another animation replaces it.
        while (track.TrackTime < t && skAnim.state.GetCurrent(0) == track) {
            yield return 0;
        }
    }

    /*
        MonoBehaviour
    */
    public virtual void OnDestroy() {
        GM.S.RemoveLoopSource(effectSrc);
    }
}
