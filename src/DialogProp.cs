/*
 * Drives a scene prop for cutscene commands. It finds a Spine skeleton, a tk2d sprite or a
 * particle system among its children, tweens the prop to a target with DOTween, and plays or flips
 * animations on whichever of these it found. A walk animation runs while the prop moves. The idle
 * animation comes back when the tween ends or when a non-looping Spine animation completes. Awake
 * caches the components that Start and the public methods rely on.
 */
using UnityEngine;
using DG.Tweening;

public class DialogProp : MonoBehaviour {

    public string walkAnim;
    public string idleAnim;

    protected tk2dSprite sp;
    protected Spine.Unity.SkeletonAnimation skAnim;
    protected ParticleSystem ps;

    /// <summary>
    /// Any of the three may stay null when the prop has no child with that component, so every
    /// later method checks before use.
    /// </summary>
    void Awake() {
        sp = GetComponentInChildren<tk2dSprite>();
        skAnim = GetComponentInChildren<Spine.Unity.SkeletonAnimation>();
        ps = GetComponentInChildren<ParticleSystem>();
    }

    void Start() {
        if (skAnim != null) {
            skAnim.state.Complete += AnimComplete;
        }

        // A child renderer that already has an X tilt marks the prop as 3D, and the prop is left
        // alone. A flat child under a flat root gets the root tilted by -25 degrees on X. For
        // example, child x 0 and root x 0 leave the root rotated by -25.
        bool is3D = true;
        if (skAnim != null) {
            Vector3 r = skAnim.transform.eulerAngles;
            is3D = !Mathf.Approximately(r.x, 0);
        } else if (sp != null) {
            Vector3 r = sp.transform.eulerAngles;
            is3D = !Mathf.Approximately(r.x, 0);
        }
        if (!is3D) {
            if (Mathf.Approximately(transform.eulerAngles.x, 0)) {
                transform.Rotate(-25, 0, 0);
            }
        }

        // Passing null counts as a non-looping completion, so the idle animation starts at once
        // when the prop is set up.
        AnimComplete(null);
        Entity.UpdateAstarBounds(GetComponent<Collider2D>(), true);
    }
    
    /// <summary>
    /// With SetSpeedBased, speed means units per second, not a duration. Linear ease keeps the pace
    /// even, so a 6-unit move at speed 3 takes 2 seconds.
    /// </summary>
    public void Move(Vector3 pos, float speed) {
        if (!string.IsNullOrEmpty(walkAnim)) {
            PlayAnim(walkAnim, true);
        }
        transform.DOMove(pos, speed).SetSpeedBased(true).OnComplete(WalkComplete).SetEase(Ease.Linear);
    }

    void WalkComplete() {
        if (skAnim == null) {
            return;
        }
        
        // Idle is restored only if the walk animation is still on track 0. Another animation
        // started during the move is left running.
        if (!string.IsNullOrEmpty(walkAnim) && skAnim.state.GetCurrent(0).Animation.Name == walkAnim) {
            AnimComplete(null);
        }
    }

    void AnimComplete(Spine.TrackEntry t) {
        if (skAnim == null) {
            return;
        }

        // Looping animations keep repeating. Only non-looping completions, or the null call from
        // Start, fall back to idle.
        if (t == null || !t.loop) {
            if (!string.IsNullOrEmpty(idleAnim)) {
                PlayAnim(idleAnim, true);
            }
        }
    }

    /// <summary>
    /// With no skeleton, the name acts as a command for the particle system: "Start" plays it and
    /// "Stop" stops it. Any other name, and the loop flag, are ignored. A prop with only a tk2d
    /// sprite plays nothing here.
    /// </summary>
    public void PlayAnim(string anim, bool loop) {
        if (skAnim != null) {
            skAnim.state.SetAnimation(0, anim, loop);
        } else if (ps != null) {
            if (anim == "Start") {
                ps.Play();
            } else if (anim == "Stop") {
                ps.Stop();
            }
        }
    }

    /// <summary>
    /// Flips the Spine skeleton when there is one, otherwise the tk2d sprite. A prop with neither
    /// stays unchanged.
    /// </summary>
    public void Flip(bool flipX) {
        if (skAnim == null) {
            if (sp != null) {
                sp.FlipX = flipX;
            }
        } else {
            skAnim.skeleton.FlipX = flipX;
        }
    }
    
}
