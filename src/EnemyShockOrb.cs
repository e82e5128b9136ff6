/*
 * An enemy that releases a radial shock when hit and then has to recharge. shockDowntimeTimer
 * tracks the recharge: Update counts it down while the enemy is not poofed, a hit when it is at or
 * below zero fires BlastAttack and resets it, and starting a normal attack sets it to attackDelay.
 * The idle animation and the walking sound follow this charge state.
 */
using UnityEngine;

public class EnemyShockOrb : Enemy 
{
	[Header("Shock Orb Properties")]
	public float shockRange;
	public float shockDowntime;
	public Spine.Unity.SkeletonAnimation shockEffect;
	float shockDowntimeTimer;

	public override bool tauntable { get { return false; } }

	public override void Start()
	{
		base.Start();
		pathing.speed /= 2;
	}

	public void Update() 
	{
		// "shocked" means strictly below zero, so the timer stops falling once it goes negative.
		// The walking effect plays only while charged and in the current node.
		bool shocked = shockDowntimeTimer < 0;
		if (!shocked && fsm.State != States.Poofed)
			shockDowntimeTimer -= Time.deltaTime;
		
		if (zo.inCurrentNode && shocked != walkingEffectSrc.isPlaying) 
		{
			if (shocked) walkingEffectSrc.Play();
			else walkingEffectSrc.Stop();
		}
	}
	
	public override void Hit (Entity source, DamageType type, int value, Vector3? knockback = null)
	{
		base.Hit (source, type, value, knockback);
		
		if (shockDowntimeTimer <= 0) 
			BlastAttack();
	}

	void BlastAttack() 
	{ 
		shockDowntimeTimer = shockDowntime;
		attackTimer = shockDowntime;

		PlayAnim("Attack", false);
		AddAnim("Idle");
		GM.S.PlayEffectOnce(attackSnd);

		shockEffect.state.SetAnimation(0, "Blast", false);
		// Damages every Entity whose collider on hitMask overlaps the shockRange circle around
		// pos, using this enemy's damage value.
		Collider2D[] hit = Physics2D.OverlapCircleAll(pos, shockRange, hitMask);
		foreach (Collider2D c in hit) 
		{
			Entity e = c.GetComponent<Entity>();
			if (e != null)
				e.Hit(this, DamageType.Default, damage);
		}
	}

	protected override System.Collections.IEnumerator AttackRoutine (Entity target)
	{
		shockDowntimeTimer = attackDelay;
		return base.AttackRoutine(target);
	}

	public override void PlayAnim (string anim, bool loop = true, bool reset = false, bool playbackBackwards = false)
	{
		// "Idle" becomes "Idle_Shock" when charged (timer at or below zero) and "Idle_Normal"
		// otherwise. For example, the idle queued right after a blast becomes Idle_Normal because
		// the timer was just reset.
		if (anim == "Idle")
			anim += shockDowntimeTimer <= 0 ? "_Shock" : "_Normal";

		base.PlayAnim(anim, loop, reset, playbackBackwards);
	}
	
	public override void AddAnim (string anim, bool loop = true)
	{
		if (anim == "Idle")
			anim += shockDowntimeTimer <= 0 ? "_Shock" : "_Normal";

		base.AddAnim(anim, loop);
	}
}
