/*
 * A pressure plate whose state comes from an ActivateableWind. Each activation change draws it
 * down when activated and up otherwise, and On exposes that state.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateableWind))]
public class GearPad : EntityInteractable {

	ActivateableWind activateable;

	public bool On { get { return activateable.activated; } }

	public override void Awake() {
		base.Awake();
		activateable = GetComponent<ActivateableWind>();
	}

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		UpdateSprite();
	}

	void UpdateSprite() {
		sp.SetSprite(On ? "interactable_pressure_plate_down" : "interactable_pressure_plate_up");
	}
}
