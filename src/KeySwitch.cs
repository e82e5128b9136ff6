/*
 * A switch driven by ActivateableInteractKey. Each activation change sets the on or off sprite,
 * and the key door sound plays unless the change is a restore.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateableInteractKey))]
public class KeySwitch : EntityInteractable {
	Activateable activateable;

	public bool On { get { return activateable.activated; } }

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
        if (!restore) {
            GM.S.PlayEffectOnce(GM.S.Lib.keyDoorOpen);
        }
		UpdateSprite();
	}

	void UpdateSprite() {
		sp.SetSprite(On ? "interactable_keySwitchOn" : "interactable_keySwitchOff");
	}
}
