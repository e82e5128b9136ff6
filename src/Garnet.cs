/*
 * Garnet is a gem whose skills depend on whether her pickup skill is holding something. GetSkill
 * swaps the throw for the smash when she holds nothing, and Walk and Idle animations get a _Lift
 * suffix while she grabs. Stun and JumpOut drop any held object first.
 */
using System.Collections;
using UnityEngine;

public class Garnet : CharacterGem {
	GarnetPickup pickupSkill;
	GarnetSmash smashSkill;

	#region Unity Functions
	public override void Awake () {
		base.Awake();
		pickupSkill = GetComponent<GarnetPickup>();
		smashSkill = GetComponent<GarnetSmash>();
	}
	#endregion

	#region Animations
	public override void PlayAnim(string anim, bool loop = true, bool reset = false, bool playbackBackwards = false) {
		if (anim == "Walk" || anim == "Idle") {
			if (pickupSkill.Grabbing) {
				anim += "_Lift";
			}
		}

		base.PlayAnim(anim, loop, reset, playbackBackwards);
	}
	#endregion

	#region Skills
	public override bool GetSkill(GestureShape shape, out CharacterSkill skill) {
		if (base.GetSkill(shape, out skill)) {
			// If swing motion, use smash if not grabbing object (pickup failed)
			if (skill is GarnetThrow && !pickupSkill.Grabbing) {
				skill = smashSkill;
			}
			return true;
		}
		return false;
	}

	public override void Stun(float stunTime) {
		// Drop object
		pickupSkill.DropThrowable();

		base.Stun(stunTime);
	}
	#endregion

	#region Tweening
	public override IEnumerator JumpOut(bool instant = false) {
		// Reset if grabbing when deactivating
		pickupSkill.DropThrowable();

		// The base coroutine is awaited, so a caller that yields on JumpOut waits through the
		// whole jump-out.
		yield return StartCoroutine(base.JumpOut(instant));
	}
	#endregion
}
