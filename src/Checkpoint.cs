/*
 * On each activation change, plays the checkpoint sound and shows activatedBeam only while the
 * activateable reports activated.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateableInteract))]
public class Checkpoint : EntityInteractable {

	public GameObject activatedBeam;

	Activateable activateable;

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<Activateable>();
	}

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		// Restore is not checked, so the sound also plays for restore calls.
		GM.S.PlayEffectOnce(GM.S.Lib.checkpoint);
		UpdateSprite();
	}

	void UpdateSprite() {
		activatedBeam.SetActive(activateable.activated);
	}
}
