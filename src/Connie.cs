/*
 * Connie is a companion who takes no damage or stun and ignores gesture skills. While the game
 * state is Game she follows Steven. She attacks only through UseSlash, which hands targets to her
 * slash component and enters the Skill state when no skill is running. She plays step sounds while
 * a Walk animation is on, and her Walk and Idle animation names get a combat or default suffix.
 */
using UnityEngine;
using Spine;
using System.Linq;
using AnimationState = Spine.AnimationState;

public class Connie : CharacterEntity {
	CharacterEntity steven;

	ConnieSlash slashSkill;

	[Space]
	public AudioClip[] walkSnds;
	public AudioClip[] walkWaterSnds;
	AudioSource walkingEffectSrc;
	bool walking;
	float walkSndTimer;

	bool waterLevel;
	bool fountainLevel;
	LayerMask shallowWaterMask;

	#region Unity Functions
	public override void Awake () {
		base.Awake();

		slashSkill = GetComponent<ConnieSlash>();
	}

	public override void Start () {
		base.Start();

		SelectSkin();

		// The walking flag is set whenever a Spine track starts, so step sounds follow the
		// animation that is playing rather than her velocity.
		skAnim.state.Start += AnimStart;

		walkingEffectSrc = gameObject.AddComponent<AudioSource>();
		// The source is registered as a loop source here and removed again in OnDestroy.
		GM.S.AddLoopSource(walkingEffectSrc);

		// Check for water bgm
		waterLevel = GM.WATER_LEVELS.Contains(ZoneManager.nextZone);

		fountainLevel = GM.FOUNTAIN_LEVELS.Contains(ZoneManager.nextZone);
		shallowWaterMask = LayerMask.GetMask("ShallowWaterSprite");

		steven = GM.C.Get(CharacterManager.Characters.Steven);
	}
	#endregion

	#region Collision
	/// <summary>
	/// The body is empty, so hits, taunts, stuns and knockback have no effect on her.
	/// </summary>
	public override void Hit (Entity source, DamageType type, int value, Vector3? knockback = null) {
		// Ignore taunt/stun/knockback (hack for boss)
	}
	#endregion

	#region Skills
	public override void UseSkill(CharacterSkill newSkill, GestureData gData) {
	}

	public void UseSlash(Entity slashTarget) {
		if (fsm.State == States.Stunned) {
			return; // Cannot attack (hack for boss)
		}

		slashSkill.AddTarget(slashTarget);

		// If a slash is already running, the new target is only added to the slash component and
		// the state is not changed.
		if (currentSkill == null) {
			// Slash every time new enemy dies/is within free area (will enter SlashProgress as long as targets != null)
			currentSkill = slashSkill;
			fsm.ChangeState(States.Skill);
		}
	}
	#endregion

	#region Idle
	/// <summary>
	/// In game, Idle passes straight on to Follow; otherwise the base Idle_Enter stops pathing.
	/// </summary>
	public override void Idle_Enter() {
		if (GM.state == GM.GameState.Game) {
			Idle_Update();
		} else {
			base.Idle_Enter();
		}
	}

	public void Idle_Update() {
		if (GM.state == GM.GameState.Game) {
			Follow(steven);
		}
	}
	#endregion

	#region Spine Animations
	void AnimStart(TrackEntry trackEntry) {
		walking = trackEntry.animation.name.StartsWith("Walk");
	}

	public override void LateUpdate() {
		base.LateUpdate();

		// Play walk sounds
		if (walking) {
			if (!walkingEffectSrc.isPlaying) {
				walkSndTimer -= Time.deltaTime;
				if (walkSndTimer < 0) {
					bool usingWaterSnd = false;

					// Play different walk effect if next zone is water level
					// If Fountains, only if standing on shallow water (ripple sprite)
					if (waterLevel || fountainLevel) {
						bool standingOnWater = Physics2D.OverlapPoint(pos, shallowWaterMask) != null;
						usingWaterSnd = standingOnWater != fountainLevel;
					}

					walkingEffectSrc.clip = usingWaterSnd ? walkWaterSnds.PickRandom() : walkSnds.PickRandom();
					walkingEffectSrc.Play();
					// The timer counts down only while no clip is playing, so each step starts at
					// least 0.15 s after the last one ends.
					walkSndTimer = 0.15f;
				}
			}
		} else {
			walkingEffectSrc.Stop();
		}
	}
	#endregion

	#region Skin
	public override void PlayAnim (string anim, bool loop = true, bool reset = false, bool playbackBackwards = false) {
		// For example, "Walk" becomes "Walk_Combat" in combat and "Walk_Default" otherwise; other
		// names pass through unchanged.
		if (anim == "Walk" || anim == "Idle") {
			anim += GM.Z.InCombat ? "_Combat" : "_Default";
		}
		base.PlayAnim(anim, loop, reset, playbackBackwards);
	}
	public override void AddAnim (string anim, bool loop = true) {
		if (anim == "Walk" || anim == "Idle") {
			anim += GM.Z.InCombat ? "_Combat" : "_Default";
		}
		base.AddAnim(anim, loop);
	}

	public void SelectSkin() {
		// An item value of 0 picks the Normal skin and any other value picks Alt;
		// SetSlotsToSetupPose applies the new skin's attachments.
		if (GM.SG.GetItem(GM.ITEM_COSTUME_SELECT) == 0)
		{
			skAnim.skeleton.SetSkin("Normal");
			skAnim.skeleton.SetSlotsToSetupPose();
		} else {
			skAnim.skeleton.SetSkin("Alt");
			skAnim.skeleton.SetSlotsToSetupPose();
		}
	}
	#endregion

	#region Sound
	public override void OnDestroy() {
		base.OnDestroy();
		GM.S.RemoveLoopSource(walkingEffectSrc);
	}
	#endregion
}
