/*
 * Shows a decoy of the boss that fades in when created, tints its illusion skeleton black, and
 * neither moves nor attacks. Damage it takes is handed to the boss through OnDuplicateHit, and its
 * death fades it out first.
 */
using System.Collections;
using DG.Tweening;
using Spine.Unity;
using UnityEngine;

public class Boss_Fable_Duplicate : Enemy {
	public SkeletonAnimation illusionAnim;

	private Boss_Fable fable;

	public override void Awake () {
		base.Awake ();
		spColor = new Color (1.0f, 1.0f, 1.0f, 0.0f);
		this.DOFade (1.0f, 0.2f).SetEase(Ease.Linear);
	}

	public override void Start () {
		base.Start ();
		fable = FindObjectOfType<Boss_Fable> ();
		illusionAnim.skeleton.SetColor (Color.black);
		StopPathing ();
	}

	#region Damage
	/// <summary>
	/// The inherited damage handling is not run; a hit only ends the boss's current duplicate
	/// round.
	/// </summary>
	protected override void Damage (Entity source, DamageType type, int dmg, bool soundOverride = false) {
		fable.OnDuplicateHit ();
	}
	#endregion

	#region Move State
	public override void Move_Enter () {}

	public override void Move_Update () {}

	public override void Move_Exit () {}
	#endregion

	#region Attacking State
	public override IEnumerator Attacking_Enter () {
		fsm.ChangeState (States.Idle);
		yield break;
	}
	#endregion

	#region Idle State
	public override void Idle_Enter () {}

	public override void Death () {
		// Base death runs only after the 0.2 second fade completes.
		this.DOFade (0.0f, 0.2f).SetEase(Ease.Linear).OnComplete (base.Death);
	}
	#endregion

	protected override void DropPickups () {}
}
