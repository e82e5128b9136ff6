/*
 * A crystal switch driven by an ActivateableHit. Each change sets the On or Off sprite and toggles
 * the glow, which plays while off and stops while on. Turning on outside a restore also plays the
 * death particles and the switch sound.
 */
using UnityEngine;

[RequireComponent(typeof(ActivateableHit))]
public class HitSwitch : EntityInteractable {

	public AudioClip switchSnd;
	public ParticleSystem glow;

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
		UpdateSprite(restore);
	}

	void UpdateSprite(bool restore) {
		sp.SetSprite(On ? "CrystalSwitch_On" : "CrystalSwitch_Off");
		
		// A restore shows the on state silently, without particles.
		if(deathParticles != null && !restore && On) {
			deathParticles.Play();
		}

		if (glow != null)
		{
			if (On)
				glow.Stop();
			else
				glow.Play();
		}

        if (!restore && On) {
            GM.S.PlayEffectOnce(switchSnd);
        } 
	}
}
