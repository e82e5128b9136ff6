using UnityEngine;

/// <summary>
/// Owner of a HitCollider; receives the trigger enters that pass the collider's mask.
/// </summary>
public interface IHitColliderPassthrough {
	void OnHitColliderTriggerEnter2D(Collider2D collision);
}
