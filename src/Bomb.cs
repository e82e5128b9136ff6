/*
 * A bomb that goes off when its hit-activation fires or when Explode is called. It counts down an
 * optional delay, then plays the charge sound and animation. After waiting explodeDelay, it
 * damages every Entity in a circle around it. Spawn(true) turns it into an enemy bomb: it can't be
 * thrown, its radius is half again larger, it hits characterMask instead of explodeMask, and it
 * deals 2 damage instead of damage. The exploding flag keeps a second activation from starting
 * another countdown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

#pragma warning disable 0618, 0169

[RequireComponent(typeof(ActivateableHit))]
public class Bomb : Entity {

	[Header("Bomb Properties")]
    public int damage;
    public float explodeRadius;
    public float explodeDelay;
    public LayerMask explodeMask;
    public LayerMask characterMask;

    bool enemyBomb;

    Activateable activateable;

    bool exploding;
    float explodeTimer;

	public AudioClip spawnSnd;
	public AudioClip chargeSnd;

	public GameObject bombEffectPrefab;

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<Activateable>();
		skAnim.state.AddAnimation(0, "Idle", true, 0);
	}

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	/// <summary>
	/// A hit during a running countdown sets explodeTimer to 0, so the delay loop ends on its next
	/// frame. The charge and explodeDelay wait still follow.
	/// </summary>
	void OnActivate(bool active, bool restore) {
		if(active) {
			if (!exploding) {
                Explode();
            } else {
                explodeTimer = 0;
            }
		}
	}

	public void Spawn(bool enemy) {
		GM.S.PlayEffectOnce(spawnSnd);
		skAnim.state.SetAnimation(0, "Spawn", false);
		skAnim.state.AddAnimation(0, "Idle", true, 0);

        if (enemy) {
            enemyBomb = true;
            GetComponent<Throwable>().enabled = false;
            // This scales the radius as it stands when called, so a radius of 2 becomes 3.
            explodeRadius *= 1.5f;
        }
    }

    public void Explode(float delay = 0) {
        GetComponent<Throwable>().enabled = false;
        StartCoroutine(ExplodeRoutine(delay));
    }

    IEnumerator ExplodeRoutine(float delay = 0) {
        exploding = true;

        explodeTimer = delay;
        // The loop polls every frame instead of using WaitForSeconds, so that OnActivate can end
        // it early by zeroing explodeTimer.
        while(explodeTimer > 0) {
            explodeTimer -= Time.deltaTime;
            yield return 0;
        }

        GM.S.PlayEffectOnce(chargeSnd);
        skAnim.state.SetAnimation(0, "Charge", false);

        yield return new WaitForSeconds(explodeDelay);

		Death();
	}

	public override void Death() {
		Collider2D[] cols = Physics2D.OverlapCircleAll(tr.position, explodeRadius, enemyBomb ? characterMask : explodeMask);
		foreach(Collider2D col in cols) {
			Entity e = col.GetComponent<Entity>();
			if(e != null) {
				e.Hit(this, DamageType.Smash, enemyBomb ? 2 : damage);
			}
		}

        exploding = false;

		Instantiate(bombEffectPrefab, tr.position, Quaternion.identity);
		base.Death();
	}
}
