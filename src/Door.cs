/*
 * A door opened by an external Activateable. On activation it fades every child sprite out over
 * half a second and plays a sound; on a restore it makes them transparent at once. Both paths then
 * update pathfinding over its collider. In the editor, a door with no trigger is marked with a red
 * X.
 */
using UnityEngine;

using DG.Tweening;

public class Door : EntityInteractable {

	[Header("Door Properties")]
	public Activateable trigger;

	public AudioClip openSnd;

	public void OnEnable() {
        // A door with no trigger is allowed, but it never subscribes and so never opens.
        if (trigger != null) {
            trigger.OnActivate += OnActivate;
        }
    }

	public void OnDisable() {
        if (trigger != null) {
            trigger.OnActivate -= OnActivate;
        }
	}

	void OnActivate(bool activated, bool restore) {
		if(activated) {
			Open(restore);
		}
	}

	void Open(bool restore) {
		if(!restore) {
			tk2dSprite[] sps = GetComponentsInChildren<tk2dSprite>();
			foreach (var spr in sps)
			{
				spr.DOFade(0f, 0.5f);
			}

			GM.S.PlayEffectOnce(openSnd);
		} else {
			tk2dSprite[] sps = GetComponentsInChildren<tk2dSprite>();
			foreach (var spr in sps)
			{
				Color c = spr.color;
				c.a = 0;
				spr.color = c;
			}
		}
		
		// Pillar makes the same call once it has fallen.
		Entity.UpdateAstarBounds(col, false);
	}

	void OnDrawGizmos() {
		if (trigger == null)
		{
			Gizmos.color = Color.red;
			// The X is two units across, centered one unit above the door.
			Vector3 pos = transform.position + Vector3.up;
			Gizmos.DrawLine(pos + Vector3.left + Vector3.up, pos + Vector3.right + Vector3.down);
			Gizmos.DrawLine(pos + Vector3.right + Vector3.up, pos + Vector3.left + Vector3.down);
		}
	}
}
