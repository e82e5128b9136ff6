/*
 * Grass dies from any hit or from touching a collider tagged GrassClear. It hides its sprite,
 * plays a sound and particles, drops a zone pickup after 0.25 s, and deactivates after 2 s in
 * total. It respawns when its node is shown again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Grass : Entity {

	public const string GRASS_CLEAR_TAG = "GrassClear";

	bool dying;

	public void Start() {
		// Subscribed in Start and never removed, so the handler still runs while the object is
		// inactive, which is what lets it respawn.
		GM.Z.OnNodeChange += OnNodeChange;
	}

	void OnNodeChange(ZE.Node nextnode, NodeChange state) {
		if(state == NodeChange.Show && zo.inCurrentNode && dying) {
			Respawn();
		}
	}

	void Respawn() {
		dying = false;
		sp.color = Color.white;
		gameObject.SetActive(true);
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		Death();
	}

	public override void Death() {
		dying = true;
		StartCoroutine(DeathRoutine());
	}

	IEnumerator DeathRoutine() {
		// Clearing the color hides the grass while the particles and the rest of the routine play
		// out.
		sp.color = Color.clear;

		GM.S.PlayEffectOnce(deathSnds);

		deathParticles.Clear();
		deathParticles.Play();

		yield return new WaitForSeconds(0.25f);

		DropPickups();

		yield return new WaitForSeconds(1.75f);

        gameObject.SetActive(false);
	}

	void DropPickups() {
		GameObject go = GM.Z.GetZoneDrop();
		if(go != null) {
			Instantiate(go, pos, Quaternion.identity);
		}
	}

	public void OnTriggerStay2D(Collider2D other) {
		// Skipping while dying keeps one clearing from starting the death routine again on each
		// later frame.
		if(dying)
			return;
		
		if(other.CompareTag(GRASS_CLEAR_TAG)) {
			Hit(null, DamageType.Default, 0);
		}
    }

    public void OnTriggerExit2D(Collider2D other) {
		// A GrassClear collider leaving the trigger clears the grass just as staying does.
		OnTriggerStay2D(other);
	}
}
