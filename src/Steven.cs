/*
 * A character entity whose health is clamped on every change, stored through GM.SG and shown by
 * ZoneUI, then restored in Start with extra capacity from heart containers. Taking damage also
 * stuns it, for longer on Smash hits. AnimStart flags when a Walk animation starts, and LateUpdate
 * then plays footstep or water-step clips on its own AudioSource. Walk and Idle requests are
 * redirected to combat or default variants, and the skin comes from a stored costume value.
 */
using UnityEngine;
using Spine;
using System.Linq;

public class Steven : CharacterEntity
{
    public AudioClip lowHealthSnd;
    public AudioClip[] walkSnds;
    public AudioClip[] walkWaterSnds;

    AudioSource walkingEffectSrc;
    bool walking;
    bool walkingLeft;
    float walkSndTimer;
    bool waterLevel;
    bool fountainLevel;
    LayerMask shallowWaterMask;

    float lowHealthTimer;

    public override int Health {
        get {
            return health;
        }
        set {
            // For example, setting 15 with a maxHealth of 12 stores 12, and a negative value
            // stores 0.
            health = Mathf.Clamp(value, 0, maxHealth);
            GM.SG.SetItem(GM.ITEM_STEVEN_HEALTH, health);
            ZoneUI.I.SetHealth(health, maxHealth);
        }
    }

    protected override void Damage (Entity source, DamageType type, int dmg, bool soundOverride = false) {
        // soundOverride is always passed on as false, whatever the caller gave.
        base.Damage(source, type, dmg, false);

        // stun when hit (if alive)
        if (Health > 0) {
            GM.T.TimeStop(0.15f);
            if (type == DamageType.Smash) {
                Stun(1);
            }
            else {
                Stun(0.5f);
            }
        }
    }

    public override void Start() {
        base.Start();

        SelectSkin();

        // track walking animation for footstep sounds
        skAnim.state.Start += AnimStart;

        walkingEffectSrc = gameObject.AddComponent<AudioSource>();
        GM.S.AddLoopSource(walkingEffectSrc);


        waterLevel = GM.WATER_LEVELS.Contains(ZoneManager.nextZone);
        fountainLevel = GM.FOUNTAIN_LEVELS.Contains(ZoneManager.nextZone);
        shallowWaterMask = LayerMask.GetMask("ShallowWaterSprite");

        // Each heart container adds 4 to maxHealth, so a base of 8 with 2 containers becomes 16.
        // This runs before Health is assigned, so the stored value is clamped to the raised
        // maximum.
        maxHealth += (GM.SG.GetItem(GM.ITEM_HEART_CONTAINER)*4);

        Health = Mathf.Min(maxHealth, GM.SG.GetItem(GM.ITEM_STEVEN_HEALTH));
    }

    void AnimStart (TrackEntry trackEntry) {
        // This runs on every animation start, so any name beginning with "Walk" (such as
        // Walk_Combat) turns footsteps on, and any other animation turns them off.
        walking = trackEntry.animation.name.StartsWith("Walk");
    }

    public void Update () {
        // Below 4 health, the warning repeats every 2 seconds. The timer is reset to 0 otherwise,
        // which makes the sound play on the first frame that health drops below 4.
        if (Health < 4) {
            lowHealthTimer -= Time.deltaTime;
            if (lowHealthTimer < 0) {
                GM.S.PlayEffectOnce(lowHealthSnd, 1);
                lowHealthTimer = 2;
            }
        }
        else {
            lowHealthTimer = 0;
        }
    }

    public override void LateUpdate() {
        base.LateUpdate();

        if (walking) {
            if (!walkingEffectSrc.isPlaying) {
                walkSndTimer -= Time.deltaTime;

                if (walkSndTimer < 0) {

                    bool isWater = false;
                    if (waterLevel || fountainLevel) {
                        // A Collider2D converts to true when one is found. On a water level this
                        // gives water steps while over a ShallowWaterSprite collider, and on a
                        // fountain level the test is inverted, giving water steps only where there
                        // is none.
                        isWater = !Physics2D.OverlapPoint(pos, shallowWaterMask) == fountainLevel;
                    }

                    walkingLeft = !walkingLeft;

                    walkingEffectSrc.clip = !isWater ? walkSnds.PickRandom() : walkWaterSnds.PickRandom();
                    walkingEffectSrc.Play();
                    // The timer only counts down while the source is silent, so this 0.135 s gap
                    // starts after each clip ends.
                    walkSndTimer = 0.135f;
                }
            }
        }
        else {
            walkingEffectSrc.Stop();
        }
    }

    public override void PlayAnim(string anim, bool loop = true, bool reset = false, bool playbackBackwards = false) {
        if (anim == "Walk" || anim == "Idle") {
            // For example, "Walk" becomes "Walk_Combat" when GM.Z.InCombat is true, and "Idle"
            // becomes "Idle_Default" otherwise. All other names pass through unchanged.
            anim += (GM.Z.InCombat) ? "_Combat" : "_Default";
        }
        
        base.PlayAnim(anim, loop, reset, playbackBackwards);
    }

    public override void AddAnim(string anim, bool loop = true) {
        if (anim == "Walk" || anim == "Idle") {
            anim += (GM.Z.InCombat) ? "_Combat" : "_Default";
        }
        
        base.AddAnim(anim, loop);
    }

    public void SelectSkin() {
        if (GM.SG.GetItem(GM.ITEM_COSTUME_SELECT) == 0) {
            skAnim.skeleton.SetSkin("Normal");
            skAnim.skeleton.SetSlotsToSetupPose();
        }
        else {
            skAnim.skeleton.SetSkin("Alt");
            skAnim.skeleton.SetSlotsToSetupPose();
        }
    }

    public override void Death() {
        PlayAnim("Defeated", false);
        skAnim.transform.SetParent(null);

        base.Death();
    }

    public override void OnDestroy() {
        base.OnDestroy();

        // Pairs with the AddLoopSource call in Start.
        GM.S.RemoveLoopSource(walkingEffectSrc);
    }
}
