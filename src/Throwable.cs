/*
 * Moves an entity along a thrown arc and decides how it lands. Throw starts ThrowRoutine, which
 * lifts the sprite to a peak and drops it while the body slides in a straight line to endPos.
 * OnTriggerEnter2D records an enemy or character struck on the way and stops the flight. Finished
 * node changes snap the object back to its reset position unless keepPosition is set.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class Throwable : EntityBehavior 
{
    public bool keepPosition;

	Entity hitEntity;

	public void Start()
	{
	    GM.Z.OnNodeChange += OnNodeChange;
	}

	void OnNodeChange(ZE.Node nextNode, NodeChange state)
	{
		if (state == NodeChange.End && !keepPosition) 
		{
			entity.transform.DOKill();
			entity.ResetPosition();
		}
	}
	
	public void OnDestroy()
	{
        if (GM.Z != null)
		    GM.Z.OnNodeChange -= OnNodeChange;
	}

	public void OnTriggerEnter2D(Collider2D collision)
	{
		hitEntity = collision.GetComponent<Entity>();
		// Only enemies and characters stop the throw; for any other collider hitEntity is cleared.
		// Killing the move tween ends ThrowRoutine's wait early.
		if (hitEntity is Enemy || hitEntity is CharacterEntity)
			entity.transform.DOKill();
		else
			hitEntity = null;
	}

	public Coroutine Throw(Entity throwSource, Entity throwTarget, Vector3 startOffset, Vector3 endPos, float throwSpeed, int damage) 
	{
		return StartCoroutine(ThrowRoutine(throwSource, throwTarget, startOffset, endPos, throwSpeed, damage));
	}
	
	IEnumerator ThrowRoutine(Entity throwSource, Entity throwTarget, Vector3 startOffset, Vector3 endPos, float throwSpeed, int damage)
	{
		hitEntity = null;
        Vector3 pos = entity.transform.position;
		pos.y = throwSource.spTransform.position.y;
		pos.z = 0;
		entity.transform.position = pos;
        entity.spTransform.localPosition = startOffset;
        entity.col.isTrigger = true;
        entity.col.enabled = true;
        // The throw layer depends on which side threw it. The original layer is restored only on a
        // clean landing.
        int origLayer = entity.gameObject.layer;
        if (throwSource is CharacterEntity)
            entity.gameObject.layer = LayerMask.NameToLayer("CharacterHit");
	    else
            entity.gameObject.layer = LayerMask.NameToLayer("EnemyHit");

        // Flight time is distance over speed, with a minimum of 0.4 s: 6 units at speed 10 gives
        // 0.6 s, and 2 units gives 0.4 s. The peak lies 0.8 further out along startOffset. Lift
        // time is 0.8 divided by the peak's length, times the flight time; for example, a
        // startOffset of length 0.8 gives a peak of 1.6, so the lift takes half the flight.
        float throwDuration = Mathf.Max((endPos - entity.pos).magnitude / throwSpeed, 0.4f);
        Vector3 peakOffset = startOffset + startOffset.normalized * 0.8f;
		float liftDuration = 0.8f / peakOffset.magnitude * throwDuration;

		Sequence seq = DOTween.Sequence();
        seq.Append(entity.spTransform.DOLocalMove(peakOffset, liftDuration).SetEase(Ease.OutSine));
        seq.Append(entity.spTransform.DOLocalMove(Vector3.zero, throwDuration - liftDuration).SetEase(Ease.InSine));

		yield return entity.transform.DOMove(endPos, throwDuration).SetEase(Ease.Linear).WaitForCompletion();

		// On a clean landing the object becomes solid again, is added back to the pathfinding
		// bounds, takes a 1-point Throw hit itself, and plays a landing sound that differs for
		// pressure plates. If it struck something, that target takes the full damage and the
		// thrown object dies.
		if (hitEntity == null) 
		{
            entity.gameObject.layer = origLayer;
            entity.col.isTrigger = false;
            Entity.UpdateAstarBounds(entity.col, true);
            entity.Hit(throwSource, DamageType.Throw, 1);
            GM.S.PlayEffectOnce(throwTarget is PressurePlate ? GM.S.Lib.blockLandPressure : GM.S.Lib.blockLand); 
		} 
		else 
		{
		    hitEntity.Hit(throwSource, DamageType.Throw, damage);
			entity.Death();
		}
	}
}
