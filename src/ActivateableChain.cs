/*
 * Activates when enough of its trigger Activateables are on, counting their OnActivate events
 * while this component is enabled. If activeNeeded is zero or below, every trigger must be on;
 * otherwise exactly activeNeeded must be on.
 */
using UnityEngine;

public class ActivateableChain : Activateable 
{
    public Activateable[] triggers;
    public int activeNeeded;
    int activeTriggers;

    public void OnEnable() 
    {
        foreach (Activateable t in triggers)
            t.OnActivate += OnTriggerActive;
    }

    public void OnDisable() 
    {
        foreach (Activateable t in triggers)
            t.OnActivate -= OnTriggerActive;
    }

    void OnTriggerActive(bool triggerActivated, bool restore) 
    {
        // A restored "off" state is skipped because the counter starts at zero and never counted
        // that trigger. Restored "on" states do increment it. Example with three triggers and
        // activeNeeded 2: the counts 1 and then 2 turn the chain on, and a third trigger makes the
        // count 3, which turns it off again.
        if (restore && !triggerActivated)
            return;
        activeTriggers += !triggerActivated ? -1 : 1;
        bool chainActivated = activeTriggers == triggers.Length;
        if (activeNeeded > 0) 
            chainActivated = activeTriggers == activeNeeded;
        Activate(chainActivated, restore);
    }

    void OnDrawGizmos()
    {
        // Editor marker: draws a red X at the object when the trigger array is missing or has an
        // empty slot.
        bool brokenChain = false;
        if (triggers == null)
            brokenChain = true;
        else 
        {
            foreach (Activateable a in triggers) 
            {
                if (a == null) {
                    brokenChain = true;
                    break;
                }
            }
        }

        if (brokenChain) 
        {
            Gizmos.color = Color.red;
            Vector3 pos = transform.position;
            Gizmos.DrawLine(pos + Vector3.left + Vector3.up, pos + Vector3.right + Vector3.down);
            Gizmos.DrawLine(pos + Vector3.right + Vector3.up, pos + Vector3.left + Vector3.down);
        }
    }
}
