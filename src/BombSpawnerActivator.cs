/*
 * A single switch that sets the static flag read by every BombSpawner from its activation state.
 * It tints its sprite white while active and inactiveColor while inactive.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateableInteract))]
public class BombSpawnerActivator : EntityInteractable {

	public Color inactiveColor;

	Activateable activateable;

	public void OnEnable() {
		activateable.OnActivate += OnActivate;
	}

	public void OnDisable() {
		activateable.OnActivate -= OnActivate;
	}

	/// <summary>
	/// Awake runs before OnEnable, so activateable is set before the handler is attached.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		activateable = GetComponent<Activateable>();
	}

	void OnActivate(bool activated, bool restore) {
		BombSpawner.Spawners_Activated = activated;
		UpdateSprite();
	}

	void UpdateSprite() {
		sp.color = activateable.activated ? Color.white : inactiveColor;
	}
}
