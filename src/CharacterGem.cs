using DG.Tweening;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CharacterGem : CharacterEntity {
	/// <summary>
	/// Jumping in starts this far above and behind the landing point; jumping out tweens back to
	/// it.
	/// </summary>
	private static readonly Vector3 activateOffset = new Vector3(0, 13.59462f, -6.339274f);
	/// <summary>
	/// Far off-map parking spot while hidden.
	/// </summary>
	private static readonly Vector3 deactivatePos = new Vector3(-1000, -1000, -1000);

	[Header("Gem Properties")]
	public float meleeRange;
	public float meleeInterval = 1f;
	public AudioClip[] tauntSnds;

	const float ACTIVATE_TIME = 0.4f;

	protected Coroutine attackRoutine;

	CharacterEntity steven;
	Enemy attackTarget;
	float attackTimer;

	#region Unity Functions
	public override void Start () {
		base.Start();

		steven = GM.C.Get(CharacterManager.Characters.Steven);

		// Hide gems at start
		if (GM.C.activeGem != this) {
			StartCoroutine(JumpOut(true));
		}
	}
	#endregion

	#region Tweening
	public virtual System.Collections.IEnumerator JumpIn(Vector3 activatePos) {
		spColor = Color.white;
		shadow.color = Color.white;

		tr.position = activatePos + activateOffset;
		gameObject.SetActive(true);

		col.enabled = false;
		// SetUpdate(true) makes the tween run on unscaled time, so it plays even while time scale
		// is zero. The collider stays off while in the air.
		yield return tr.DOMove(activatePos, ACTIVATE_TIME).SetUpdate(true).SetEase(Ease.InCubic).WaitForCompletion();
		col.enabled = true;
		// Wait for collider to update before activating pathing
		yield return new WaitForFixedUpdate();

		Activate();
	}

	public virtual System.Collections.IEnumerator JumpOut(bool instant = false) {
		// Make sure pathing is active
		while (fsm.State == States.Skill || fsm.State == States.Stunned) {
			yield return 0;	// Wait for state change
		}
		Deactivate();

		// Wait for enemies to receive event before disabling collider
		yield return new WaitForFixedUpdate();
		col.enabled = false;

		// Tween out
		if (!instant) yield return tr.DOMove(tr.position + activateOffset, ACTIVATE_TIME).SetUpdate(true).SetEase(Ease.OutCubic).WaitForCompletion();
		tr.position = deactivatePos;
		col.enabled = true;
		gameObject.SetActive(false);
	}
	#endregion

	#region Collision
	public override void Death() {
		GM.S.PlayEffectOnce(deathSnds, 1f);

		// Gems never die: death stuns for 5 s and restores full health.
		Stun(5f);
		Health = maxHealth;
	}
	#endregion

	#region Attack
	public void Attack(Enemy enemy) {
		attackTarget = enemy;
		fsm.ChangeState(States.Attack);
	}

	public virtual void Attack_Enter() {
		pathing.canMove = true;
		pathing.canSearch = true;
		pathing.TargetPos = tr.position;
		pathing.allowPartial = false;

		PlayAnim("Idle", true);
		attackTimer = meleeInterval;
	}

	public void Attack_Update() {
		// With one tauntable enemy or fewer, taunting gains nothing, so the gem goes idle.
		if (attackTarget == null || attackTarget.Health <= 0 || !attackTarget.tauntable || GM.Z.TauntableEnemies.Count <= 1) {
			fsm.ChangeState(States.Idle);
			return;
		}
		if (attackRoutine != null) {
			// Perform AttackRoutine for melee
			return;
		}

		// Move close to target upon entering
		attackTimer -= Time.deltaTime;
		Vector3 toEnemy = attackTarget.pos - tr.position;
		float myRadius = radius;

		// Uses the same ring test as following: keep meleeRange ± radius from the enemy.
		if (toEnemy.magnitude > meleeRange + myRadius || toEnemy.magnitude < meleeRange - myRadius) {
			pathing.canMove = true;
			pathing.TargetPos = attackTarget.pos - toEnemy.normalized * meleeRange;

			if (effectSrc.isPlaying) effectSrc.Stop();

			MoveAnimation();
		} else {
			// Close enough for attack
			pathing.canMove = false;
			pathing.TargetPos = tr.position;
			Facing = toEnemy.normalized;

			if (!effectSrc.isPlaying) PlayInterruptableEffect(tauntSnds);
			PlayAnim("Taunt", true);

			if (attackTimer < 0) {
				attackRoutine = StartCoroutine(AttackRoutine());
				// A large value stops new routines from starting until AttackRoutine resets the
				// timer.
				attackTimer = 10f;	// Prevent infinite loop
			}
		}
	}

	System.Collections.IEnumerator AttackRoutine() {
		// The taunt lasts 0.5 s beyond the interval so it overlaps the next hit.
		attackTarget.Taunt(this, meleeInterval + 0.5f);
		yield return new WaitForSeconds(0.2f);

		// The enemy may be destroyed during the 0.2 s wait.
		if (attackTarget != null) {
			attackTarget.Hit(this, DamageType.Taunt, 0);
		}

		attackTimer = meleeInterval;
		attackRoutine = null;
	}

	public virtual void Attack_Exit() {
		StopPathing();
		effectSrc.Stop();
		// Restores the partial-path setting turned off in Attack_Enter.
		pathing.allowPartial = true;

		// A running AttackRoutine stops here so it cannot hit the next target.
		if (attackRoutine != null) StopCoroutine(attackRoutine);
		attackRoutine = null;
		attackTarget = null;
	}
	#endregion

	#region Follow
	public override void Follow_Update() {
		// Check for other taunted enemies first, since follow is default
		if (GM.Z.InCombat) {	// Player can technically throw a taunt while out of combat

			// Pick a random enemy so attacks aren't concentrated on one gem
			// Note: TauntableEnemies ensures list isn't empty
			List<Enemy> enemies = GM.Z.TauntableEnemies;
			// Min 2 enemies; If only 1, then doesn't matter if Steven/Gem is attacked
			if (enemies.Count > 1) {
				// Shuffles the shared list in place.
				enemies.Shuffle();
				Attack(enemies[0]);
				return;
			}
		}
		base.Follow_Update();	// Follow Steven by default
	}
	#endregion

	#region Idle
	public void Idle_Update() {
		if (GM.state == GM.GameState.Game) {
			Follow(steven);
		}
	}
	#endregion
}
