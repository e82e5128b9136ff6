/*
 * Runs a three-phase boss fight through the inherited Idle and Attacking states. Idle counts down
 * waitTimer and then enters Attacking, which starts the coroutine for the current phase. Steal
 * ends when the book is pulled off the boss, Bomb ends when a Bomb damages it, and Duplicate ends
 * when fire lands while its torch exists, so the cycle runs Steal, Bomb, Duplicate and back to
 * Steal after a Wait rest. Only the bomb hit and the fire hit take health, one point each, and the
 * boss dies on the next Idle entry after Health reaches zero.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class Boss_Fable : Enemy {
	
	#region State Enums
	/// <summary>
	/// Wait only holds the boss in Idle; when its timer runs out, Idle_Update turns it into Steal.
	/// </summary>
	private enum Phases {
		Steal,
		Bomb,
		Duplicate,
		Wait
	}
	#endregion

	[Header ("Fable Attributes")]
	public GameObject teleportEffectPrefab;
	[Header ("Steal Phase Attributes")]
	public Enemy[] summonPrefabs;
	public tk2dSprite shieldSprite;
	public AudioClip shieldSnd;
	public AudioClip loseShieldSnd;
	public AudioClip[] bookStealSnds;
	public AudioClip[] bookLoseSnds;
	[Header ("Duplicate Phase Attributes")]
	public Boss_Fable_Duplicate duplicatePrefab;
	public Torch torchPrefab;
	public Boss_Fable_Projectile duplicateProjectile;
	[Header ("Trap Phase Attributes")]
	public Bomb bombPrefab;
	public Bomb enemyBombPrefab;
	public AudioClip teleportSnd;

    private Phases phase = Phases.Steal;
    /// <summary>
    /// Idle countdown in seconds; each phase change sets it to the rest before the next Attacking
    /// entry.
    /// </summary>
    private float waitTimer;
    private Coroutine phaseRoutine;
    private Tween fadeTween;
    private Tween shieldTween;
    private ParticleSystem ps;
    private Pullable pullable;
    private Collider2D pullableCollider;
    private Vector3 summonPos;
    private Tween stealMoveTween;
    private Boss_Fable_Duplicate[] duplicates;
    private Torch activeTorch;
    private bool bombHit;
    private Bomb activeBomb;
    private Activateable fableDeathDialog;
    private Boss_Waypoint[] waypoints;
    private Boss_RubyDropPattern bombPattern;
    /// <summary>
    /// Index of the waypoint the steal loop last moved to, starting at 0; that waypoint's particles
    /// mark where the boss is heading.
    /// </summary>
    private int wp;
    private bool duplicateHit;

    public override void Awake () {
		base.Awake ();
		pullable = GetComponentInChildren<Pullable> ();
		pullableCollider = pullable.GetComponent<Collider2D> ();
		// The book can only be pulled during the steal loop's exposed moves, so pulling starts
		// off.
		pullable.enabled = pullableCollider.enabled = false;
		ps = GetComponentInChildren<ParticleSystem> ();
		// Waypoints are stored by their own wpIndex, so the indices must run from 0 to count minus
		// one with no gaps or repeats; the steal loop also reads slots 0 and 3, so at least four
		// are needed.
		Boss_Waypoint[] wps = FindObjectsOfType<Boss_Waypoint> ();
		waypoints = new Boss_Waypoint[wps.Length];
		foreach (Boss_Waypoint wp in wps) {
			waypoints[wp.wpIndex] = wp;
		}
        bombPattern = FindObjectOfType<Boss_RubyDropPattern>();
    }

	public override void Start () {
		base.Start ();
		sp = null;
		fableDeathDialog = GameObject.Find ("Boss_Fable2_Dialog").GetComponent<Activateable> ();
		StopPathing ();
		// summonPos keeps the starting spot, where each summoned enemy and its teleport effect
		// appear.
		summonPos = pos;
		phase = Phases.Wait;
		waitTimer = 1.0f;
		// Both tweens are paused and kept alive so they can be replayed either way: PlayForward
		// hides the boss or shows the shield, and PlayBackwards reverses that.
		fadeTween = this.DOFade (0, 0.2f).SetEase(Ease.Linear).Pause ().SetAutoKill (false);
		shieldTween = shieldSprite.DOFade (1, 0.2f).SetEase (Ease.Linear).Pause ().SetAutoKill (false);
		pullable.OnPull += OnBookPull;
	}

	#region Damage
	/// <summary>
	/// Overrides the inherited damage without calling it, so only the two phase hits below affect
	/// health and all other damage is ignored.
	/// </summary>
	protected override void Damage (Entity source, DamageType type, int dmg, bool soundOverride = false) {
        // A bomb hit ends the bomb phase: bombHit stops BombRoutine's loop, and the 0.5 second
        // timer sends the next Attacking entry into DuplicateRoutine.
        if (phase == Phases.Bomb && source is Bomb) {
        	phase = Phases.Duplicate;
			waitTimer = 0.5f;
        	bombHit = true;
        	GM.S.PlayEffectOnce (hitSnds);
        	PlayAnim ("Hit", false, false);
			AddAnim ("Idle", true);
        	--Health;
        }

        // Fire counts only once DuplicateRoutine has made the torch, so a fire-type bomb hit or
        // fire landing while the bomb routine still runs takes no second health.
        if (phase == Phases.Duplicate && type == DamageType.Fire && activeTorch != null) {
			// Wait with a 5 second timer makes Idle_Update restart the cycle with Steal.
			phase = Phases.Wait;
			waitTimer = 5.0f;
        	duplicateHit = true;
        	activeTorch.Death ();
        	activeTorch = null;
			ZoneUI.I.BookShakeOff ();
        	GM.S.PlayEffectOnce (hitSnds);
			PlayAnim ("Hit", false, false);
			AddAnim ("Idle", true);
        	--Health;
        }
	}
	#endregion

	#region Attacking State
	/// <summary>
	/// The boss does not path; all movement comes from tweening the rigidbody or setting the
	/// position inside the phase routines.
	/// </summary>
	public override void Move_Enter () {}

	public override void Move_Update () {}

	public override void Move_Exit () {}

	public override IEnumerator Attacking_Enter () {
        if (phase == Phases.Steal) {
        	phaseRoutine = StartCoroutine (StealRoutine ());
        } else if (phase == Phases.Bomb) {
        	phaseRoutine = StartCoroutine (BombRoutine ());
        } else if (phase == Phases.Duplicate) {
        	phaseRoutine = StartCoroutine (DuplicateRoutine ());
        } else {
        	// The Wait phase has no routine and goes straight back to Idle.
        	fsm.ChangeState (States.Idle);
        }
        yield break;
	}

	public override void Attacking_Update () {}

	public override IEnumerator Attacking_Exit () {
		phaseRoutine = null; 
		yield break;
	}

    /// <summary>
    /// Flies into Steven and takes the book, backs off past him, then loops between waypoints
    /// summoning enemies until OnBookPull stops this coroutine.
    /// </summary>
    private IEnumerator StealRoutine () {
    	CharacterEntity steven = GM.C.Get (CharacterManager.Characters.Steven);
		fadeTween.PlayBackwards ();
		ps.Play ();
		// dir is taken before the first move, so the retreat continues along the line of approach
		// and ends 2 units beyond where Steven stood.
		Vector3 dir = steven.pos - pos;
    	// SetSpeedBased makes 5.0 a speed in units per second, so the trip time depends on the
    	// distance.
    	stealMoveTween = rb.DOMove(steven.pos, 5.0f).SetSpeedBased().SetEase(Ease.InCubic);
    	yield return stealMoveTween.WaitForCompletion ();
		steven.Stun (1.0f);
		GM.S.PlayEffectOnce (bookStealSnds);
		GM.S.PlayEffectOnce (GM.S.Lib.hit);
		ZoneUI.I.BookShowHide (false);
        PlayAnim ("Idle_Book", true, false);

    	stealMoveTween = rb.DOMove (steven.pos + dir.normalized * 2.0f, 5.0f).SetSpeedBased ().SetEase (Ease.OutCubic);
    	yield return stealMoveTween.WaitForCompletion ();

    	bool firstMove = true;
    	while (phase == Phases.Steal) {
			// A fullPosition above zero means the shield is at least partly shown.
			if (shieldTween.fullPosition > 0) {
				GM.S.PlayEffectOnce (loseShieldSnd);
				shieldTween.PlayBackwards ();
			}
			waypoints[wp].ps.Stop ();
			// Random.Range with ints excludes 5, so the boss advances 2 to 4 waypoints. With six
			// waypoints, wp 0 plus 3 gives 3, and 3 plus 4 gives 7, which wraps to 1.
			wp += Random.Range (2, 5);
			wp %= waypoints.Length;
			waypoints[wp].ps.Play ();
			// Only the first move goes straight to the waypoint; later moves pass through the
			// midpoint of waypoints 0 and 3, and the book is pullable for that whole trip and the
			// 1 second pause.
			if (firstMove) {
				stealMoveTween = rb.DOMove(waypoints[wp].transform.position, 5.0f).SetSpeedBased().SetEase(Ease.InOutSine);
				firstMove = false;
			} else {
				pullable.enabled = pullableCollider.enabled = true;
		    	Vector3 center = Vector3.Lerp (waypoints[0].transform.position, waypoints[3].transform.position, 0.5f);
				stealMoveTween = rb.DOMove(center, 3.0f).SetSpeedBased().SetEase(Ease.InOutSine);
		    	yield return stealMoveTween.WaitForCompletion ();
		    	yield return new WaitForSeconds (1.0f);
				stealMoveTween = rb.DOMove(waypoints[wp].transform.position, 3.0f).SetSpeedBased().SetEase(Ease.InOutSine);
			}
	    	yield return stealMoveTween.WaitForCompletion ();
	    	stealMoveTween = null;
			// Once the boss reaches the waypoint, the book can't be pulled. The shield goes up,
			// the teleport effect plays at summonPos, a random summon appears about a second
			// later, and then 5 seconds pass before the next move.
			pullable.enabled = pullableCollider.enabled = false;
			GM.S.PlayEffectOnce (shieldSnd);
			shieldTween.PlayForward ();
			yield return new WaitForSeconds (0.18f);
			GM.S.PlayEffectOnce (GM.S.Lib.teleport);
			Instantiate (teleportEffectPrefab, summonPos, Quaternion.identity);
			yield return new WaitForSeconds (0.82f);
	    	Enemy e = Instantiate (summonPrefabs.PickRandom (), summonPos, Quaternion.identity);
	    	e.Spawn ();
	    	yield return new WaitForSeconds (5.0f);
    	}
    }

    /// <summary>
    /// Ends the steal phase only while the book is exposed: the running tween and coroutine are
    /// stopped, the boss collider is turned off, and a 2 second Idle rest leads into BombRoutine.
    /// </summary>
    private void OnBookPull (CharacterEntity characterEntity, bool restore) {
    	if (phase == Phases.Steal && pullable.enabled) {
			if (shieldTween.fullPosition > 0) {
				GM.S.PlayEffectOnce (loseShieldSnd);
				shieldTween.PlayBackwards ();
			}
			waypoints[wp].ps.Stop ();
	    	stealMoveTween.Kill ();
    		StopCoroutine (phaseRoutine);
    		col.enabled = false;
			pullable.enabled = pullableCollider.enabled = false;
			GM.S.PlayEffectOnce (bookLoseSnds);
			ZoneUI.I.BookShowHide (true);

    		phase = Phases.Bomb;
			waitTimer = 2.0f;

	        PlayAnim ("Hit", false, false);
	        AddAnim ("Idle", true);
			fsm.ChangeState (States.Idle);
		}
    }

    /// <summary>
    /// Hides the boss, places it at one random waypoint and a duplicate at every other one, then
    /// fires at the torch until a hit or until 10 seconds pass.
    /// </summary>
    private IEnumerator DuplicateRoutine () {
    	duplicateHit = false;
    	fadeTween.PlayForward ();
    	ps.Stop ();
		yield return new WaitForSeconds (0.5f);
		int realWp = Random.Range (0, waypoints.Length);
		duplicates = new Boss_Fable_Duplicate[waypoints.Length];
    	for (int i = 0; i < waypoints.Length; ++i) {
    		if (i == realWp) {
    			tr.position = waypoints[i].transform.position;
    			duplicates[i] = null;
    		} else {
    			duplicates[i] = Instantiate (duplicatePrefab, waypoints[i].transform.position, Quaternion.identity);
    		}
    	}
		GM.S.PlayEffectOnce (teleportSnd);
		col.enabled = true;
    	fadeTween.PlayBackwards ();
    	ps.Play ();

    	// The torch is made once and kept across repeats; only a fire hit in Damage destroys and
    	// clears it.
    	if (activeTorch == null) {
    		activeTorch = Instantiate (torchPrefab, new Vector3(15.5f, 8.5f), Quaternion.identity);
    		activeTorch.spColor = Color.clear;
    		ZoneUI.I.BookShakeOn ();
    		UpdateAstarBounds (activeTorch.col, true);
		}

		float projectileWaitTimer = 0.0f;
		int projectileCount = 1;
    	while (!duplicateHit && projectileWaitTimer < 10.0f) {
    		// A shot fires when elapsed time passes 3 times projectileCount, at about 3, 6 and 9
    		// seconds, which gives three projectiles per 10 second round.
    		if (projectileWaitTimer / 3.0f > projectileCount) {
    			Vector3 pos;
    			int wpIndex = Random.Range (0, waypoints.Length);
    			// A null slot is the boss's own waypoint, so that shot starts from the boss.
    			if (duplicates[wpIndex] == null) {
    				pos = this.pos;
    			} else {
    				pos = duplicates[wpIndex].pos;
    			}
				FireDuplicateProjectile (pos, (activeTorch.pos - pos).normalized);
    			++projectileCount;
    		}
    		projectileWaitTimer += Time.deltaTime;
			yield return 0;
    	}

    	// Duplicates are removed however the loop ended. Hitting one only sets duplicateHit
    	// through OnDuplicateHit, so the round ends without health loss and repeats.
    	foreach (Boss_Fable_Duplicate d in duplicates) {
    		if (d != null) {
    			d.Death ();
    		}
    	}

    	col.enabled = false;
    	yield return new WaitForSeconds (0.5f);
    	fadeTween.PlayForward ();
    	ps.Stop ();
		yield return 0;
		// A timeout without a fire hit goes back to Idle in Duplicate phase after 2 seconds and
		// repeats this routine; a fire hit keeps the damage handler's rest.
		if (phase == Phases.Duplicate)
			waitTimer = 2.0f;
		fsm.ChangeState (States.Idle);
    }

    private void FireDuplicateProjectile (Vector3 startPos, Vector3 dir) {
    	Boss_Fable_Projectile projectile = Instantiate (duplicateProjectile, startPos, Quaternion.identity);
    	projectile.Launch (OnProjectileHit, dir);
    }

    /// <summary>
    /// Only colliders with a CharacterEntity take the boss's damage.
    /// </summary>
    public void OnProjectileHit (Collider2D coll) {
    	CharacterEntity steven = coll.GetComponent<CharacterEntity> ();
    	if (steven != null) {
    		steven.Hit (this, DamageType.Default, damage);
    	}
    }

    /// <summary>
    /// Called by a duplicate when it takes damage; it ends the current duplicate round without any
    /// health loss.
    /// </summary>
    public void OnDuplicateHit () {
    	duplicateHit = true;
    }

    /// <summary>
    /// Teleports between random waypoints, each time dropping one dud bomb and a sweep of exploding
    /// bombs, until a Bomb damages the boss.
    /// </summary>
    private IEnumerator BombRoutine () {
        bombHit = false;
        activeBomb = null;
        int numBombs = bombPattern.dropPositions.Count;
        bool flip = false;
		List<Bomb> bombs = new List<Bomb>(numBombs);

    	fadeTween.PlayForward ();
    	ps.Stop ();
        yield return fadeTween.WaitForCompletion();

        int dudIndex = -1;
        int curWp = -1;
        int prevWp = -1;

        while (!bombHit) {
			GM.S.PlayEffectOnce (teleportSnd);
	    	// curWp starts equal to prevWp, so each teleport picks a waypoint other than the last
	    	// one.
	    	while (curWp == prevWp)
	        	curWp = UnityEngine.Random.Range (0, waypoints.Length);

            prevWp = curWp;
            tr.position = waypoints[curWp].transform.position;
            col.enabled = true;
	    	fadeTween.PlayBackwards ();
	    	ps.Play ();
	        yield return fadeTween.WaitForRewind ();

	        yield return new WaitForSeconds (2.0f);

            // A new dud slot is only chosen, and a dud dropped there, when no live dud bomb
            // exists, so an unexploded dud keeps its place and is not duplicated.
            if (activeBomb == null || !activeBomb.col.enabled)
            	dudIndex = Random.Range (0, numBombs);
	    	for (int i = 0; i < numBombs; i++) {
	    		Vector3 dropPos = bombPattern.dropPositions[i];
	    		if (i == dudIndex) {
	                if (activeBomb == null || !activeBomb.col.enabled) {
                        // The dud is spawned with Spawn(false) and the other slots with
                        // Spawn(true); an enabled collider is what counts as a still-live dud
                        // here.
                        activeBomb = Instantiate(bombPrefab, dropPos, Quaternion.identity);
                        activeBomb.Spawn(false);
                        UpdateAstarBounds(activeBomb.col, true);
                    }	    			
    			} else {
					Bomb bomb = Instantiate(enemyBombPrefab, dropPos, Quaternion.identity);
					bombs.Add(bomb);
					bomb.Spawn(true);
					UpdateAstarBounds(bomb.col, true);
	    		}
			}

			// The Explode delays sweep across x. Without flip, a bomb at x 0 waits 3 seconds and
			// one at x 30 waits 4; with flip the order reverses, and flip toggles after each drop.
			foreach (Bomb bomb in bombs) {
	    		if (bomb != null) {
		    		if (flip)
		    			bomb.Explode (3.0f + 1.0f * (1.0f - bomb.pos.x / 30.0f));
		    		else
		    			bomb.Explode (3.0f + 1.0f * (bomb.pos.x / 30.0f));
		    	}
	    	}
	    	bombs.Clear ();

	    	flip =! flip;
	  		float bombDelay = 5.0f;
	  		while (bombDelay > 0.0f) {
	    		bombDelay -= Time.deltaTime;
		        yield return 0;
		    }

            col.enabled = false;
	    	fadeTween.PlayForward ();
	    	ps.Stop ();
	        yield return fadeTween.WaitForCompletion();
        }

    	foreach (Bomb bomb in bombs) {
    		if (bomb != null) {
        		bomb.Hit (this, DamageType.Default, damage);
    		}
    	}

        // A dud that is still live when the loop ends is set off at once.
        if (activeBomb != null && activeBomb.col.enabled)
            activeBomb.Explode(0.0f);

        yield return new WaitForSeconds (1.0f);

    	yield return new WaitForSeconds (0.5f);
    	fadeTween.PlayForward ();
    	ps.Stop ();
    	fsm.ChangeState (States.Idle);
    }

    public void OnTrapHit () {
    	GM.C.Get (CharacterManager.Characters.Steven).Hit (this, DamageType.Default, damage);
    }
	#endregion

	#region Idle State
	/// <summary>
	/// Health is checked on each Idle entry, so a hit that takes the last point kills the boss once
	/// its routine returns to Idle.
	/// </summary>
	public override void Idle_Enter () {
		if (Health == 0) {
			Death ();
		}
	}

	/// <summary>
	/// Counts down the current phase's rest every frame and then enters Attacking; leaving Wait is
	/// the only phase change made here.
	/// </summary>
	public void Idle_Update () {
		waitTimer -= Time.deltaTime;
		if (waitTimer < 0.0f) {
			if (phase == Phases.Wait) {
				GM.S.PlayEffectOnce (teleportSnd);
				phase = Phases.Steal;
			}
			fsm.ChangeState (States.Attacking);
		}
	}

	/// <summary>
	/// Activates the dialog that Start found by name, after the inherited death runs.
	/// </summary>
	public override void Death () {
		base.Death ();
		fableDeathDialog.Activate (true, false);
	}
	#endregion

	/// <summary>
	/// Drops nothing on death.
	/// </summary>
	protected override void DropPickups () {}
}
