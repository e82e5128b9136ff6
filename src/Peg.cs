/*
 * A peg raised or lowered by an external Activateable: it is up when startUp differs from the
 * trigger's activated state. Each change swaps the sprite, sort order and layer, and updates
 * pathfinding. Changes that aren't restores play a sound, plus particles when the peg lowers.
 * Start applies the state silently, and OnValidate previews startUp in the editor.
 */
using UnityEngine;

public class Peg : EntityInteractable {

	public bool startUp;
    public Activateable trigger;

	public AudioClip upSnd;
	public AudioClip downSnd;

    public void OnEnable() {
         trigger.OnActivate += OnActivate;
    }

	public void OnDisable() {
         trigger.OnActivate -= OnActivate;
	}

	public void OnValidate() {
		GetComponentInChildren<tk2dSprite>().SetSprite(startUp ? "PegUp" : "PegDown");
	}

	public void Start() {
		if(trigger == null) {
			Debug.LogError("No trigger activatable set on peg. " + name);
		}
		// Passing true applies the starting state without sound or particles.
		UpdateState(true);
	}

	void OnActivate(bool activated, bool restore) {
		UpdateState(restore);
	}

	void UpdateState(bool restore) {
        // Example: startUp true with the trigger activated gives false, so the peg is down; with
        // the trigger off it is up.
        bool raised = (startUp != trigger.activated);

		if(!restore) {
            GM.S.PlayEffectOnce(raised ? upSnd : downSnd);

            if (!raised && deathParticles != null) {
                deathParticles.Play();
            }
        }

		sp.SetSprite(raised ? "PegUp" : "PegDown");
		// Raised pegs draw at order 0 on Default, lowered ones at order 1 on Ground.
		sp.SortingOrder= raised ? 0 : 1;
		r.sortingLayerName = raised ? "Default" : "Ground";

		// Passes raised here, where Door and Pillar pass false once opened or fallen.
		Entity.UpdateAstarBounds(col, raised);
	}

	void OnDrawGizmos() {
		if (trigger == null)
		{
			Gizmos.color = Color.red;
			Vector3 pos = transform.position + Vector3.up;
			Gizmos.DrawLine(pos + Vector3.left + Vector3.up, pos + Vector3.right + Vector3.down);
			Gizmos.DrawLine(pos + Vector3.right + Vector3.up, pos + Vector3.left + Vector3.down);
		}
	}
}
