/*
 * Gives Steven one health point each second while enabled, never above maxHealth.
 */
using UnityEngine;

public class HealAura : EntityBehavior 
{
    Steven steven;
    float healTimer;
	
    public void Start() 
    {
        steven = (Steven)GM.C.Get(CharacterManager.Characters.Steven);
    }

    public void Update() 
    {
        healTimer -= Time.deltaTime;
        if (healTimer < 0) 
        {
            // Adding one second instead of resetting keeps the rate at one per second whatever the
            // frame timing.
            healTimer += 1;
            if (steven.Health < steven.maxHealth)
                steven.Health += 1;
        }
    }
}
