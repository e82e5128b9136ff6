/*
 * Runs a pathing enemy whose behaviour is split across the state methods named after States, which
 * the MonsterLove state machine calls as Name_Enter, Name_Update and Name_Exit. Awake builds the
 * gem tween and the machine, and Start sets up walking audio, pathing, guides and the bubble and
 * poof children, subscribes to zone node changes, goes Idle and then runs any Spawn that was
 * deferred. When its node finishes loading, NodeEnterRoutine waits for the optional IEnemyBehavior
 * spawn routine, enables the collider and switches to Attacking. Damage stuns the enemy, or poofs
 * it at zero health. A poofed enemy with no bubble prefab dies at once; otherwise it becomes a
 * bobbing gem that revives after POOF_TIME unless it has been bubbled, and a bubbled gem is
 * collected and killed.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using MonsterLove.StateMachine;
using Spine.Unity;

public class Enemy : EntityMobile, IBubbleTarget {
	public enum States {
		Idle,
		Move,
		Scanning, // for burrower dazing
		Attacking,
		Stunned,
		Poofed,
	}
	/// <summary>
	/// Because the machine binds methods by state name, renaming a state also means renaming its
	/// _Enter, _Update and _Exit methods.
	/// </summary>
	protected StateMachine<States> fsm;

	#region PublicData
	[Header("Enemy Properties")]
	public float range;
	public float hitRange; // if 0, the character must touch the enemy. >0 indicates the radius of attack
	public float hitWindup;
	public float hitDelay;
	public float attackDelay;
	public int damage;
	public LayerMask hitMask;
	public bool flipOverride;
	public float walkDelay;
	/// <summary>
	/// Attacking sets this true once a path exists or the target is in reach, and OnPathFailed
	/// clears it during Attacking.
	/// </summary>
	public virtual bool tauntable { get; protected set; }
	public tk2dSprite bubblePrefab; // currently needed for bubble animation position
	tk2dSprite bubbleSprite;
	public SkeletonAnimation poofPrefab;
	protected SkeletonAnimation poofEffect;

	public CircleGuide hitGuidePrefab;
	public Color guideColor;
	protected CircleGuide hitGuide;

	Tween gemTween;

	[Header("Enemy Sounds")]
	public AudioClip attackSnd;
	public AudioClip walkSnd;
	#endregion

	/// <summary>
	/// Damage picks one of the first three stun lengths by damage type; Stun keeps whichever
	/// pending stun is longest.
	/// </summary>
	const float DEFAULT_STUN_TIME = 0.2f;
	const float SHIELD_STUN_TIME = 0.4f;
	const float SMASH_STUN_TIME = 0.6f;
	/// <summary>
	/// Seconds a gem waits before it revives; the countdown pauses while the gem is bubbled.
	/// </summary>
	const float POOF_TIME = 6;

	protected Entity attackTarget;
	IEnemyBehavior behavior;

	bool walking;
	float walkSndTimer;
	protected AudioSource walkingEffectSrc;
	
	/// <summary>
	/// Together with spawnAfterStart, this defers a Spawn call made before Start has finished, and
	/// Start replays it at its end.
	/// </summary>
	bool startExecuted = false;
	bool spawnAfterStart = false;
	Coroutine nodeEnterRoutine;
	protected bool moveComplete;

	/// <summary>
	/// Cleared for the committed part of an attack. While it is false, Damage still subtracts
	/// health but neither stuns nor plays the Hit animation.
	/// </summary>
	protected bool interruptable = true;

	public override void Awake() {
		base.Awake();

		// The tween is built once and rewound, so it sits at its start until a poof plays it.
		gemTween = spTransform.DOBlendableLocalMoveBy(spTransform.localRotation * Vector3.up * 0.4f, 2)
			.SetEase(Ease.InOutSine)
			.SetLoops(-1, LoopType.Yoyo);
		gemTween.Rewind();

		behavior = GetComponent<IEnemyBehavior>();

		fsm = StateMachine<States>.Initialize(this);
	}

	public override void Start() {
		base.Start();

		walkingEffectSrc = gameObject.AddComponent<AudioSource>();
		walkingEffectSrc.clip = walkSnd;
		walkingEffectSrc.loop = false;
		// Registered here and removed in OnDestroy; it is stopped so nothing plays until a node is
		// entered.
		GM.S.AddLoopSource(walkingEffectSrc);
		walkingEffectSrc.Stop();

		// if no walking animation, change idle animation speed to look like walking and move faster
		walkIsIdle = skAnim.skeleton.Data.FindAnimation("Walk") == null;
		// With a Walk animation, LateUpdate times step sounds and AnimStart tracks whether a walk
		// is playing; without one, the clip simply loops for the whole node.
		if (walkSnd != null) {
			if (walkIsIdle) {
				walkingEffectSrc.loop = true;
			} else {
				skAnim.state.Start += AnimStart;
			}
		}

		// With a prefab speed of 4, the result is 1, or 1.5 when idle doubles as walk.
		pathing.speed /= 4;
		if (walkIsIdle) pathing.speed *= 1.5f;

		pathing.isLarge = radius > 1;

		pathing.allowPartial = false;
		pathing.OnPathFailed += OnPathFailed;

		if (hitGuidePrefab != null) {
			hitGuide = Instantiate<CircleGuide>(hitGuidePrefab);
			hitGuide.Init(hitRange, hitDelay, guideColor);
		}
		
		if (bubblePrefab != null) {
			bubbleSprite = skAnim.AddChildPrefab(bubblePrefab);
			var bf = bubbleSprite.gameObject.AddComponent<BoneFollower>();
			bf.skeletonRenderer = skAnim;
			bf.followZPosition = false;
			bf.boneName = "root";
			bf.transform.position += Vector3.back * 0.01f;
			bubbleSprite.gameObject.SetActive(false);
		}

		if (poofPrefab != null) {
			poofEffect = this.AddChildPrefab(poofPrefab);
			poofEffect.transform.localPosition = Vector3.zero;
			poofEffect.transform.localRotation = spTransform.localRotation;
			poofEffect.gameObject.SetActive(false);
		}

		// Set before the deferred Spawn so that the call runs instead of deferring itself again.
		startExecuted = true;
		GM.Z.OnNodeChange += OnNodeChange;
		fsm.ChangeState(States.Idle);

		if (spawnAfterStart) {
			Spawn();
		}
	}

	void AnimStart(Spine.TrackEntry trackEntry) {
		// Counts as walking for any track animation whose name starts with "Walk".
		walking = trackEntry.Animation.Name.StartsWith("Walk");
	}

	/// <summary>
	/// NEEDS to be called after start. Spawns the enemy in its current node. Can be called manually if the enemy is not spawned from a node.
	/// Calling it before the end of Start() could result in errors. Therefore, it's advisable to delegate calling Spawn() via spawnAfterStart.
	/// </summary>
	public void Spawn() {
		if (!startExecuted) {
			spawnAfterStart = true;
			return;
		}

		if (behavior != null)
			behavior.SpawnInit(this, GM.Z.CurrentNode);

		// Marks the enemy as present and runs the End branch directly, as if a node change had
		// just finished.
		zo.inCurrentNode = true;
		OnNodeChange(GM.Z.CurrentNode, NodeChange.End);
	}

	void OnNodeChange(ZE.Node nextNode, NodeChange state) {
		if (zo.inCurrentNode) {
			if (state == NodeChange.End) {
				if (walkIsIdle) {
					walkingEffectSrc.Play();
				}
				GM.Z.EnemySpawned(this);
				nodeEnterRoutine = StartCoroutine(NodeEnterRoutine());
			}
		} else {
			// we left the node
			if (state == NodeChange.Start) {
				if (walkIsIdle) {
					walkingEffectSrc.Stop();
				}

				// Leaving during the spawn-in stops the routine, so the collider and AI stay off.
				if (nodeEnterRoutine != null) {
					StopCoroutine(nodeEnterRoutine);
				}
			} else if (state == NodeChange.End) {
				// Once the node change ends elsewhere, the enemy is parked: animation cleared,
				// Idle, no collider, position reset.
				skAnim.state.SetEmptyAnimation(0, 0);
				fsm.ChangeState(States.Idle);
				col.enabled = false;
				ResetPosition();
			}
		}
	}

	IEnumerator NodeEnterRoutine() {
		// wait for the enemy to spawn in
		if (behavior != null)
			yield return behavior.SpawnRoutine(this);

		// then start AI
		col.enabled = true;
		StartAI();

		// Cleared so a later node exit doesn't try to stop a routine that has already finished.
		nodeEnterRoutine = null;
	}

	protected virtual void StartAI() {
		// A zero timer lets the first attack start on the first update in reach, because the timer
		// drops below zero before the check.
		attackTimer = 0;
		fsm.ChangeState(States.Attacking);
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		// Gems ignore hits, so they can't take more damage or be stunned.
		if (fsm.State == States.Poofed) return;
		base.Hit(source, type, value, knockback);
	}

	protected override void Damage(Entity source, DamageType type, int dmg, bool soundOverride=false) {
		Health -= dmg;
		if (Health <= 0) {
			Health = 0;
			fsm.ChangeState(States.Poofed);
		} else {
			InteractFlash();
			if (dmg > 0 && !soundOverride) GM.S.PlayEffectOnce(GM.S.Lib.hit);
			if (interruptable) {
				switch (type) {
					// For example, a Shield hit on an interruptable enemy stuns it for 0.4
					// seconds; types not listed here cause no stun.
					case DamageType.Default: Stun(DEFAULT_STUN_TIME); break;
					case DamageType.Shield: Stun(SHIELD_STUN_TIME); break;
					case DamageType.Smash: Stun(SMASH_STUN_TIME); break;
				}
				if (dmg > 0) PlayAnim("Hit", false, true);
			}
		}
	}

	public void DebugKill() {
		if (Application.isPlaying) {
			Death();
		}
	}

	/// <summary>
	/// Unsubscribes and reports the death to the zone before base.Death runs.
	/// </summary>
	public override void Death() {
		GM.Z.OnNodeChange -= OnNodeChange;
		GM.Z.EnemyDied(this);

		DropPickups();

		base.Death();
	}

	protected virtual void DropPickups() {
		GameObject drop = GM.Z.GetZoneDrop();
		if (drop != null) {
			Instantiate(drop, pos, Quaternion.identity);
		}
	}

	/// <summary>
	/// Polls once per frame, so a coroutine can wait for the enemy to reach a state.
	/// </summary>
	public IEnumerator WaitForState(States targetState) {
		while (fsm.State != targetState) {
			yield return 0;
		}
	}

	public virtual void LateUpdate() {
		// Facing follows velocity only while horizontal speed is nonzero, so a stopped enemy keeps
		// its last facing.
		if (!Mathf.Approximately(rb.velocity.x, 0f)) {
			Facing = rb.velocity;
		}

		// Flips only when |Facing.x| is above 5 × deltaTime, about 0.083 at 60 fps; below that the
		// current flip stays. flipOverride inverts the result.
		if(Mathf.Abs(Facing.x) > 5f * Time.deltaTime) {
			skAnim.skeleton.FlipX = Facing.x < 0f;
			if (flipOverride)
				skAnim.skeleton.FlipX = !skAnim.skeleton.FlipX;
		}
		if (!walkIsIdle) {
			if (walking) {
				// The timer isn't reset when walking stops. With walkDelay 0.3, a step sound plays
				// every 0.3 seconds while walking.
				walkSndTimer -= Time.deltaTime;
				if (walkSndTimer < 0) {
					walkingEffectSrc.Play();
					walkSndTimer += walkDelay;
				}
			} else {
				walkingEffectSrc.Stop();
			}
		}
	}

	#region IDLE
	public virtual void Idle_Enter() {
		StopPathing();
		PlayAnim("Idle", true, true);
	}
	#endregion

	#region MOVE
	/// <summary>
	/// The state is entered first, so Move_Enter enables pathing before the target is set and a
	/// repath is requested.
	/// </summary>
	public void Move(Vector3 targetPos) {
		fsm.ChangeState(States.Move);
		pathing.TargetPos = targetPos;
		pathing.Repath();
	}

	public virtual void Move_Enter() {
		moveComplete = false;
		pathing.canMove = pathing.canSearch = true;
		pathing.OnTargetReached += MoveFinished;
	}

	/// <summary>
	/// The switch to Idle happens on the update after MoveFinished reports arrival.
	/// </summary>
	public virtual void Move_Update() {
		if (moveComplete) {
			fsm.ChangeState(States.Idle);
		} else {
			MoveAnimation();
		}
	}

	public virtual void Move_Exit() {
		StopPathing();
	}

	protected void MoveFinished() {
		moveComplete = true;
	}
	#endregion

	#region ATTACKING
	float tauntTimer;
	protected float attackTimer;
	protected Coroutine attackRoutine;

	/// <summary>
	/// A repeated taunt from the same entity only refreshes the timer; a new entity takes over as
	/// target and restarts Attacking.
	/// </summary>
	public void Taunt(Entity tauntingEntity, float tauntDuration) {
		tauntTimer = tauntDuration;
		if (attackTarget != tauntingEntity) {
			attackTarget = tauntingEntity;
			fsm.ChangeState(States.Attacking);
		}
	}

	void OnPathFailed() {
		if (fsm.State == States.Attacking) {
			tauntable = false;
		}
	}

	public virtual IEnumerator Attacking_Enter() {
		pathing.canMove = true;
		pathing.canSearch = true;
		// Holding the current position keeps the enemy still until Attacking_Update sets the real
		// target.
		pathing.TargetPos = pos;
		yield break;
	}

	protected void Attacking_UpdateTarget() {
		// When a taunt runs out, the target falls back to the Steven character from GM.C.
		if (tauntTimer > 0) {
			tauntTimer -= Time.deltaTime;
			if (tauntTimer <= 0) {
				attackTarget = null;
			}
		}
		if (attackTarget == null) {
			attackTarget = GM.C.Get(CharacterManager.Characters.Steven);
		}
	}

	public virtual void Attacking_Update() {
		Attacking_UpdateTarget();
		if (attackTarget == null) {
			fsm.ChangeState(States.Idle);
			return;
		}

		// Targeting and cooldown are frozen while an attack routine runs.
		if (attackRoutine != null) {
			return;
		}

		attackTimer -= Time.deltaTime;

		pathing.TargetPos = attackTarget.pos;

		// stop and attack once you're close enough
		Vector3 diff = attackTarget.pos - pos;
		// For example, with range 1 and hitRange 0.5 the enemy walks until it is within 1.5 units,
		// then stops, faces the target and waits for the cooldown.
		if (diff.magnitude > range + hitRange) {
			pathing.canMove = true;
			if (pathing.HasPath) {
				tauntable = true;
			}
			MoveAnimation();
		} else {
			pathing.canMove = false;
			Facing = diff;
			tauntable = true;
			PlayAnim("Idle", true, false);
			if (attackTimer < 0) {
				attackRoutine = StartCoroutine(AttackRoutine(attackTarget));
			}
		}
	}

	protected virtual IEnumerator AttackRoutine(Entity target) {
		// The strike point is moved toward the target by at most range. A target 3 units away with
		// range 1 puts the center 1 unit out; a target 0.5 away puts it on the target.
		Vector3 attackPos = attackTarget.pos;
		Vector3 attackCenter = pos;
		Vector3 attackDir = attackPos - attackCenter;
		attackCenter += attackDir.normalized * Mathf.Clamp(attackDir.magnitude, 0, range);

		PlayAnim("Attack", false, false);
		PlayInterruptableEffect(attackSnd);

		yield return new WaitForSeconds(hitWindup);
		// After the windup, hits no longer stun or interrupt this attack.
		interruptable = false;

		if (hitGuide != null) {
			hitGuide.Play(attackCenter);
		}

		// Touch attackers, with a hitRange of 0.1 or less, turn toward the target (if it still
		// exists) and then, after the delay, land only within range * 1.2, which is 1.2 units for
		// range 1.
		if (hitRange <= 0.1f && target != null) {
			Facing = target.pos - pos;
		}

		yield return new WaitForSeconds(hitDelay);

		if (target != null) {
			if (hitRange > 0.1f) {
				// An area attack hits every Entity whose collider overlaps the circle on hitMask,
				// not just the target.
				Collider2D[] hits = Physics2D.OverlapCircleAll(attackCenter, hitRange, hitMask);
				foreach (Collider2D c in hits) {
					Entity e = c.GetComponent<Entity>();
					if (e != null) {
						e.Hit(this, DamageType.Default, damage);
					}
				}
			} else {
				if (Vector3.Distance(pos, target.pos) < range * 1.2f) {
					target.Hit(this, DamageType.Default, damage);
				}
			}
		}

		yield return WaitForAnim();

		// The cooldown begins only after the attack animation ends.
		AttackDone();

		yield break;
	}

	/// <summary>
	/// Doesn't reset the attack bookkeeping, so AttackDone must follow it, as in Attacking_Exit.
	/// </summary>
	protected virtual void AttackInterrupted() {
		StopCoroutine(attackRoutine);
		InterruptEffect();
		if (hitGuide != null) {
			hitGuide.Interrupt();
		}
	}

	protected virtual void AttackDone() {
		interruptable = true;
		attackRoutine = null;
		// attackDelay is the cooldown in seconds; Attacking_Update counts it down.
		attackTimer = attackDelay;
	}

	public virtual IEnumerator Attacking_Exit() {
		// Leaving Attacking mid-attack, for example when stunned, cancels the strike and resets
		// the cooldown.
		if (attackRoutine != null) {
			AttackInterrupted();
			AttackDone();
		}
		yield break;
	}
	#endregion

	#region STUNNED
	protected virtual void Stun(float stunTime) {
		// A 0.6 stun already pending is not cut short by a later Default hit of 0.2.
		if (stunTime > stunTimer) {
			stunTimer = stunTime;
		}
		fsm.ChangeState(States.Stunned);
	}

	protected float stunTimer;
	public virtual void Stunned_Enter() {
		StopPathing();
	}

	public virtual void Stunned_Update() {
		stunTimer -= Time.deltaTime;
		if (stunTimer <= 0) {
			// Re-enters Attacking, so Attacking_Enter runs again.
			fsm.ChangeState(States.Attacking);
		}
	}
	#endregion

	#region POOFED
	float poofTimer;
	public virtual void Poofed_Enter() {
		poofTimer = POOF_TIME;
		StopPathing();

		GM.S.PlayEffectOnce(GM.S.Lib.poof);
		// poofEffect is only made when a poofPrefab is set.
		if (poofEffect != null) {
			poofEffect.gameObject.SetActive(true);
			poofEffect.state.SetAnimation(0, "Poof", false);
		}

		if (walkIsIdle) {
			walkingEffectSrc.Stop();
		}

		// With no bubble prefab there is no gem stage. The poof effect is detached and given
		// AutoDestroySkeletonAnim so it can outlive the enemy.
		if (bubblePrefab == null) {
			if (poofEffect != null) {
				poofEffect.transform.SetParent(null);
				poofEffect.gameObject.AddComponent<AutoDestroySkeletonAnim>();
			}
			Death();
		} else {
			PlayAnim("Gem", true, false);
			gemTween.Play();
			// The gem switches to the EnemyGem layer, and Poofed_Exit restores the Enemy layer.
			gameObject.layer = LayerMask.NameToLayer("EnemyGem");
		}
	}

	public virtual void Poofed_Update() {
		if (bubbled) return;
		poofTimer -= Time.deltaTime;
		if (poofTimer <= 0) {
			// The enemy revives at full health and resumes attacking.
			Health = maxHealth;
			fsm.ChangeState(States.Attacking);
		}
	}

	public virtual void Poofed_Exit() {
		// Rewind(true) returns the bobbing sprite to its starting offset.
		gemTween.Rewind(true);
		gameObject.layer = LayerMask.NameToLayer("Enemy");
		if (poofEffect != null) poofEffect.gameObject.SetActive(false);
		// If the state is left while bubbled, the gem is collected rather than revived.
		if (bubbled) {
			BubbleTap();
		} else if (walkIsIdle && zo.inCurrentNode) {
			walkingEffectSrc.Play();
		}
	}
	#endregion

	#region IBubbleTarget
	public Vector3 BubblePos {
	get {
		var pos = bubbleSprite.transform.position;
		// Folds depth into height: a bubble at z = 1 is reported 0.466 lower, with z set to 0.
		// This needs bubbleSprite, which exists only when bubblePrefab is set.
		pos.y += -0.466f * pos.z;
		pos.z = 0;
		return pos; } }

	protected bool bubbled = false;
	/// <summary>
	/// Repeated calls have no effect; only the first one plays the sound and shows the bubble.
	/// </summary>
	public void Bubble() {
		if (bubbled) return;
		GM.S.PlayEffectOnce(GM.S.Lib.bubble);
		bubbleSprite.gameObject.SetActive(true);
		bubbled = true;
	}

	protected bool bubbleCollecting = false;
	public void BubbleTap() {
		// bubbleCollecting makes sure collection starts only once.
		if (bubbled && !bubbleCollecting) {
			StartCoroutine(BubbleCollect());
		}
	}

	IEnumerator BubbleCollect() {
		bubbleCollecting = true;
		gemTween.Kill();
		GM.S.PlayEffectOnce(GM.S.Lib.bubbleUp);// audio: bubble pop
		// Squashes the width to 0 and stretches the height to 2 while the sprite rises 1 unit over
		// 0.2 seconds, then the enemy dies.
		tr.DOScale(new Vector3(0, 2, 1), 0.2f).SetEase(Ease.InBack);
		yield return spTransform.DOLocalMoveY(1, 0.2f).SetEase(Ease.InBack).WaitForCompletion();
		Death();
	}
	#endregion

	public override void OnDestroy() {
		base.OnDestroy();
		GM.S.RemoveLoopSource(walkingEffectSrc);
		// Zone cleanup is skipped when GM.Z is null.
		if (GM.Z != null) {
			GM.Z.OnNodeChange -= OnNodeChange;
			GM.Z.EnemyDied(this);
		}
	}
}
