/*
 * Reacts to spear projectiles touching its HitCollider while the entity is enabled. A spear of the
 * matching element turns it on. Once it is on, any spear that passes through is imbued with that
 * element instead.
 */
using UnityEngine;

public class ActivateableElemental : Activateable, IHitColliderPassthrough 
{
	public DamageType activateElement;
	public LayerMask spearMask;
	public HitCollider hitCollider;

	public override void Start() 
	{
		base.Start();
		hitCollider.Init (this, spearMask, -1f);
		hitCollider.Enable();
	}
	
	public void OnHitColliderTriggerEnter2D(Collider2D coll) 
	{
		if (entity.enabled) 
		{
			PearlSpearProjectile spear = coll.GetComponent<PearlSpearProjectile>();
			if (spear != null) {
				if (activated)
					spear.Imbue(activateElement);
				else if (spear.element == activateElement)
					Activate(true);
			}
		}
	}
}
