using UnityEngine;

/// <summary>
/// Base for every playable character; behaviour runs through a state machine whose methods are
/// named State_Enter, State_Update and State_Exit by convention.
/// </summary>
public class CharacterEntity : EntityMobile {
	protected enum States {
		Skill,
		Move,
		Attack,
		Follow,
		Stunned,
		Idle,
		Inactive
	}

	[Header("Character Properties")]
	public CharacterManager.Characters id;
	public GameObject teleportEffectPrefab;
	public tk2dSprite shadow;
	[HideInInspector] public float followDistance;

	/// <summary>
	/// Keyed by gesture shape, so two skill components with the same shape leave only the last one
	/// found.
	/// </summary>
	System.Collections.Generic.Dictionary<GestureShape, CharacterSkill> skills;
	protected MonsterLove.StateMachine.StateMachine<States> fsm;

	protected CharacterSkill currentSkill;
	CharacterSkill nextSkill;
	GestureData nextInput;
	bool moveComplete;

	protected EntityMobile following;

	// Timers
	float stunTimer;

	#region Properties
	public bool IsGem {
		get {
			// Relies on enum order: every id declared after Connie counts as a gem.
			return id > CharacterManager.Characters.Connie;
		}
	}
	#endregion

	#region Unity Functions
	public override void Awake () {
		base.Awake();

		// Characters are driven through the Spine skeleton; clearing sp makes Flip and LateUpdate
		// use the skeleton branch.
		sp = null;

		// Get all skill objects
		CharacterSkill[] charSkills = GetComponents<CharacterSkill>();
		skills = new System.Collections.Generic.Dictionary<GestureShape, CharacterSkill>(charSkills.Length);
		foreach (CharacterSkill skill in charSkills) {
			skills[skill.Shape] = skill;
		}

		// Initializes a finite state machine with idle as default state.
		fsm = MonsterLove.StateMachine.StateMachine<States>.Initialize(this);
	}

	public override void Start() {
		base.Start();
		// Set Reflection
		Transform reflection = tr.Find("Reflection");
		// Expects a child named "Reflection" with both a sprite and an animator; without it this
		// throws.
		reflection.GetComponent<tk2dSprite>().color = GM.Z.GetZoneReflectionColor();
		// A random start frame keeps reflections of several characters from animating in lockstep.
		reflection.GetComponent<tk2dSpriteAnimator>().PlayFromFrame(Random.Range(1, 20));

		StopPathing();

		fsm.ChangeState(States.Idle);
	}
	#endregion

	#region Skills
	public virtual bool GetSkill(GestureShape shape, out CharacterSkill skill) {
		return skills.TryGetValue(shape, out skill);
	}

	/// <summary>
	/// Non-final gestures only retarget and may start a move; the skill is stored and used only
	/// once the input is final.
	/// </summary>
	public virtual void UseSkill(CharacterSkill newSkill, GestureData gData) {
		// Steven is "Inactive" when trying to move away from Gems when activating them
		if (fsm.State == States.Inactive) {
			// Has to use circle to deactivate
			if (gData.shape == GestureShape.Circle) {
				newSkill.Target(gData);
				newSkill.Use();
			}
			return;
		}

		// While a skill is running, the newest gesture replaces any queued one; Idle_Enter replays
		// it.
		if (currentSkill != null && currentSkill.InProgress) {
			// Queue input
			nextSkill = newSkill;
			nextInput = gData;
		} else {
			// Cancel any skills
			if (currentSkill != null) {
				// This will set InProgress to False for interruptable skills
				currentSkill.Cancel();
				currentSkill = null;
			}
			
			// Assign move to skill
			if (gData.final) {
				currentSkill = newSkill;
			}

			// Target runs before InRange because InRange measures to the input that Target stores.
			if (newSkill.Target(gData) && !newSkill.InRange()) {
				// Found target but out of range
				Move(newSkill.MoveToPos);
			} else {
				// Skill can be used
				if (gData.final) {
					// Only try using the skill if its the final input
					moveComplete = true;
					fsm.ChangeState(States.Skill);
				}
			}
		}
	}
	#endregion

	#region Animations
	public void SetSkin(string skinName) {
		skAnim.skeleton.SetSkin(skinName);
	}

	public float AnimTimeScale {
		set {
			skAnim.timeScale = value;
		}
	}
	#endregion

	#region Direction
	public void Flip(bool flipX) {
		// Clearing Facing stops LateUpdate from overriding the explicit flip on the next frame.
		Facing = Vector3.zero;

		if (sp != null) {
			sp.FlipX = flipX;
		} else {
			skAnim.skeleton.FlipX = flipX;
		}
	}

	public virtual void LateUpdate() {
		// Face the velocity direction while not using a skill
		if (fsm.State != States.Skill && rb.velocity.magnitude > 0) {
			Facing = rb.velocity.normalized;
		}

		// Flip on update to prevent jittering
		if (Mathf.Abs(Facing.x) > 5 * Time.deltaTime) {
			if (sp != null) {
				sp.FlipX = Facing.x > 0;
			} else {
				skAnim.skeleton.FlipX = Facing.x > 0;
			}
		}
	}
	#endregion

	#region Move
	public void Move(Vector3 targetPos) {
		// State changes first so a prior state's Exit runs before the new target is set; Move stays Move.
		fsm.ChangeState(States.Move);

		pathing.TargetPos = targetPos;
		pathing.Repath();
	}

	public void Move_Enter() {
		moveComplete = false;

		pathing.canMove = pathing.canSearch = true;
		// Move_Exit unsubscribes; every enter must pair with an exit or MoveFinished fires twice.
		pathing.OnTargetReached += MoveFinished;
	}

	public void Move_Update() {
		if (currentSkill != null) {
			// Once true it stays true, so leaving range later during the move does not stop the
			// skill.
			moveComplete = moveComplete || currentSkill.InRange();
			if (moveComplete) {
				fsm.ChangeState(States.Skill);
				return;
			}
		} else if (moveComplete) {
			// e.g. Gem Dash
			fsm.ChangeState(States.Idle);
			return;
		}

		// Pathfinding in progress
		MoveAnimation();
	}

	public void Move_Exit() {
		// Leaving Move before arrival or range means the skill never fired, so it is cancelled
		// here.
		if (currentSkill != null && !moveComplete) {
			// Skill Move was cancelled
			currentSkill.Cancel();
			currentSkill = null;
		}

		StopPathing();
		PlayAnim("Idle", true);

		pathing.OnTargetReached -= MoveFinished;
	}
		
	void MoveFinished() {
		moveComplete = true;
	}
	#endregion
	#region Follow
	public virtual void Follow(EntityMobile entity) {
		if (entity == following) {
			// Already following the target
			return;
		}
		following = entity;
		fsm.ChangeState(States.Follow);
	}

	public virtual void Follow_Enter() {
		pathing.canMove = true;
		pathing.canSearch = true;
		pathing.TargetPos = tr.position;

		PlayAnim("Idle", true);
	}

	public virtual void Follow_Update() {
		if (following == null) {
			fsm.ChangeState(States.Idle);
			return;
		}

		// Move close to target upon entering
		Vector3 toSteven = following.pos - tr.position;
		float myRadius = radius;

		// Repaths when outside the ring of followDistance ± radius, or when in front of the leader
		// (dot product below zero). With followDistance 2 and radius 0.5, distances 1.5 to 2.5
		// behind the leader are left alone.
		if (toSteven.magnitude > followDistance + myRadius || toSteven.magnitude < followDistance - myRadius || Vector3.Dot(toSteven, following.Facing) < 0) {
			// Aims for followDistance directly behind the leader's facing direction.
			Vector3 moveTarget = following.pos - following.Facing.normalized * followDistance;

			// Clamp to the node's bounds
			Rect rect = GM.Z.CurrentNode.NodeRect;
			Bounds bounds = new Bounds(rect.center, rect.size);
			if (!bounds.Contains(moveTarget)) {
				moveTarget = bounds.ClosestPoint(moveTarget);
			}
				
			// Within one radius of the target the character stops, avoiding jitter around the
			// point.
			if (Vector3.Distance(pos, moveTarget) > myRadius) {
				pathing.TargetPos = moveTarget;
				pathing.canMove = true;
			} else {
				pathing.canMove = false;
			}
		} else {
			pathing.canMove = false;
		}

		MoveAnimation();
	}

	public virtual void Follow_Exit() {
		StopPathing();
		PlayAnim("Idle", true);

		// Cleared so a later Follow of the same entity is not ignored as a repeat.
		following = null;
	}
	#endregion
	#region Skill
	public void Skill_Enter() {
		if (currentSkill == null) {
			Debug.LogError("Error: No skill assigned on Skill_Enter.");
			fsm.ChangeState(States.Idle);
			return;
		}

		// Skills may not have any input -> don't try update facing direction
		if (currentSkill.AllowOutOfRange || currentSkill.InRange()) {
			Vector3 facing = currentSkill.Use();
			if (facing != Vector3.zero) {
				Facing = facing;
			}
		}
			
		// Instant skills finish inside Use, so Skill is left at once.
		if (currentSkill == null || !currentSkill.InProgress) {
			fsm.ChangeState(States.Idle);
		}
	}

	public void Skill_Update() {
		if (currentSkill == null || !currentSkill.InProgress) {
			fsm.ChangeState(States.Idle);
		}
	}

	public void Skill_Exit() {
		// Leaving Skill early, from a stun or a new move, interrupts a running skill before it is
		// dropped.
		if (currentSkill != null && currentSkill.InProgress) {
			currentSkill.Interrupt();
		}
		currentSkill = null;
	}
	#endregion
	#region Stunned
	public virtual void Stun(float stunTime) {
		stunTimer = stunTime;
		fsm.ChangeState(States.Stunned);
	}

	public void Stunned_Enter() {
		// Stop any movement
		StopPathing();

		// Gems have a stun animation
		if (id == CharacterManager.Characters.Garnet || id == CharacterManager.Characters.Pearl || id == CharacterManager.Characters.Amethyst) {
			PlayAnim("Stun");
		}
		else if (id == CharacterManager.Characters.Steven) {
			PlayAnim("Hit", false);
			AddAnim("Idle");
		} else {
			PlayAnim("Idle");
		}
	}

	public void Stunned_Update () {
		stunTimer -= Time.deltaTime;
		if (stunTimer <= 0) {
			fsm.ChangeState(States.Idle);
		}
	}

	/// <summary>
	/// MonsterLove waits for this coroutine before entering the next state, so a transition forced
	/// early still holds the stun for its remaining time.
	/// </summary>
	public System.Collections.IEnumerator Stunned_Exit() {
		// Wait until stun time is up but ignore negative values
		if (stunTimer > 0) {
			yield return new WaitForSeconds(stunTimer);
		}
	}
	#endregion

	#region Teleport
	public void Teleport(bool teleportIn) {
		StartCoroutine(teleportIn ? TeleportInRoutine() : TeleportOutRoutine());
	}

	System.Collections.IEnumerator TeleportInRoutine() {
		spColor = Color.clear;
		shadow.color = Color.clear;

		Instantiate(teleportEffectPrefab, pos, Quaternion.identity);
		// Characters stay invisible until the effect has played for 0.82 s.
		yield return new WaitForSeconds(0.82f);

		spColor = Color.white;
		shadow.color = Color.white;

		CharacterManager.teleport = false;
	}
		
	System.Collections.IEnumerator TeleportOutRoutine() {
		// Deactivating first stops input while the effect plays.
		Deactivate();
		Instantiate(teleportEffectPrefab, pos, Quaternion.identity);
		yield return new WaitForSeconds(0.82f);

		spColor = Color.clear;
		shadow.color = Color.clear;

		CharacterManager.teleport = true;
	}

	public void Deactivate() {
		// Cancel any pending actions
		nextSkill = null;
		nextInput = null;
		fsm.ChangeState(States.Inactive);
	}

	public void Activate() {
		fsm.ChangeState(States.Idle);
	}
	#endregion

	#region Idle
	public virtual void Idle_Enter() {
		// Only the latest queued gesture survives; earlier ones were overwritten in UseSkill.
		if (nextSkill != null) {
			// UseSkill may change state so store variables and nullify before calling
			var s = nextSkill;
			var i = nextInput;
			nextSkill = null;
			nextInput = null;
			UseSkill(s, i);
		} else {
			StopPathing();
		}
	}
	#endregion
}
