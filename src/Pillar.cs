/*
 * A pillar whose top topples toward the side where the pit collider lies. It falls on a pull from
 * the pit side, a pull by Garnet, a restore, or a Smash hit while still pullable. The top tilts
 * and rotates onto its side while dropping, over 1.2 s, or instantly on restore. It then moves to
 * the Ground layer, pathfinding is updated over the pillar, and the pit collider is disabled with
 * the graph refreshed around it.
 */
using UnityEngine;
using System.Collections;

using DG.Tweening;

public class Pillar : EntityInteractable {

	public tk2dSprite topSprite;

	public Collider2D pitCollider;
	public LayerMask groundMask;

	bool fallRight;

	Pullable pullable;

	public override void Awake() {
		base.Awake();

		pullable = topSprite.GetComponent<Pullable>();
		
		// A pit center to the right of the pillar gives a positive x, so the pillar falls right
		// and the sprites stay unflipped.
		Vector3 pitDir = pitCollider.bounds.center - pos;
		fallRight = pitDir.x > 0;
		sp.FlipX = !fallRight;
		topSprite.FlipX = !fallRight;
	}

	public override void Hit(Entity source, DamageType type, int value, Vector3? knockback = null) {
		if(pullable.enabled && type == DamageType.Smash) {
			// The hit's source must still pass the side check in OnPull; pullable is only disabled
			// if the fall actually starts.
			OnPull(source, false);
			// A smash that topples it is saved as a pull is.
			if(!pullable.enabled && !string.IsNullOrEmpty(pullable.saveStateEvent))
				GM.SG.SetEvent(pullable.saveStateEvent, true);
		}
	}

	public void OnEnable() {
		pullable.OnPull += OnPull;
    }

	public void OnDisable() {
		pullable.OnPull -= OnPull;
	}

	void OnPull(Entity pullSource, bool restore) {
		// Example: with fallRight true and the pillar at x 3, a source at x 5 gives 2 > 0, which
		// equals fallRight, so it falls; a source at x 1 doesn't.
		if(restore || pullSource.pos.x - pos.x > 0 == fallRight || pullSource is Garnet) {
			pullable.enabled = false;
			StartCoroutine(PullRoutine(restore));
		}
	}

	IEnumerator PullRoutine(bool restore) {
		yield return 0;

		GM.S.PlayEffectOnce(deathSnds);

        // A 2-degree nudge toward the falling side before the tween.
        topSprite.transform.Rotate(new Vector3(0, 0, fallRight ? -2f : 2f));
        // Zero duration on restore places a restored pillar in its fallen pose at once.
        Tween t = topSprite.transform.DORotate(new Vector3(-25f, 0, fallRight ? -90f : 90f), restore ? 0f : 1.2f, RotateMode.Fast).SetEase(Ease.InExpo);

        topSprite.transform.DOLocalMoveY(0.63f, restore ? 0f : 1.2f, false).SetEase(Ease.InExpo);

        yield return t.WaitForCompletion();

        topSprite.GetComponent<Renderer>().sortingLayerName = "Ground";
        topSprite.SortingOrder = 2;
	    
		Entity.UpdateAstarBounds(col,false);
        
		Bounds updateBounds = pitCollider.bounds;
		pitCollider.enabled = false;
		// Doubling the extents keeps the center but makes the area twice as wide and tall, so the
		// graph is also refreshed around the pit's edges.
		updateBounds.extents *= 2;
		GM.Z.astar.UpdateGraphs(updateBounds);
	}
}
