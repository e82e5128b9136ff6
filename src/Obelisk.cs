/*
 * An obelisk that cycles Blue, Pink, Yellow, White. Interacting with it or hitting it advances one
 * step and rotates every obelisk in chain too. It plays the matching animation and sets its own
 * Activateable to whether the position equals correctPos. The interact trigger stays activated
 * until the animation completes, which blocks hits in the meantime.
 */
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class Obelisk : EntityInteractable {

	public ActivateableInteract interactTrigger;

	public ObeliskPosition currentPos;
	public ObeliskPosition correctPos;

	public Obelisk[] chain;

	public AudioClip rotateSnd;

	Activateable activateable;

	Spine.Animation[] rotateAnims;

	public override void Awake() {
		base.Awake();

		interactTrigger.entity = this;

		activateable = GetComponent<Activateable>();
	}

	public void Start() {
		// Animations are indexed by enum value, so the skeleton's first four animations are taken
		// in Blue, Pink, Yellow, White order.
		rotateAnims = skAnim.skeleton.Data.Animations.ToArray();
		skAnim.state.SetAnimation(0, rotateAnims[(int)currentPos], false);
		skAnim.state.Complete += RotateComplete;
	}

	public void OnEnable() {
		interactTrigger.OnActivate += OnActivate;
	}

	public void OnDisable() {
		interactTrigger.OnActivate -= OnActivate;
	}

	void OnActivate(bool activated, bool restore) {
		if(activated) {
			Rotate();
		}
	}

	public void Rotate() {
		GM.S.PlayEffectOnce(rotateSnd);

		// Example: Yellow (2) becomes White (3); White (3) becomes 4, which is past White, so it
		// wraps to Blue (0).
		++currentPos;
		if(currentPos > ObeliskPosition.White)
			currentPos = ObeliskPosition.Blue;

		foreach (var o in chain)
		{
			// Each chained obelisk runs its own Rotate, which also rotates its own chain.
			o.Rotate();
		}

		skAnim.state.SetAnimation(0, rotateAnims[(int)currentPos], false);
		activateable.Activate(currentPos == correctPos, false);
	}

	void RotateComplete(Spine.TrackEntry trackEntry) {
		// Complete fires for any finished entry on the state, which re-enables interaction.
		interactTrigger.activated = false;
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		if(!interactTrigger.activated) {
			InteractFlash();
			Rotate();
		}
	}

	public enum ObeliskPosition {
		Blue,
		Pink,
		Yellow,
		White
	}
}
