/*
 * Turns on once the player is in this object's zone node and the zone is no longer in combat.
 * Update runs only while the component is enabled. Each finished node change enables it only if
 * this object is in the current node, and starts a half-second delay before combat is checked.
 */
using UnityEngine;

[RequireComponent(typeof(ZoneObject))]
public class ActivateableClearEnemies : Activateable 
{
    ZoneObject zo;
    float delayTimer;
    
    public override void Start() 
    {
        base.Start();
        zo = GetComponent<ZoneObject>();
        enabled = false;
        GM.Z.OnNodeChange += OnNodeChange;
    }

    void OnNodeChange(ZE.Node nextnode, NodeChange state) 
    {
        if (state == NodeChange.End) 
        {
            enabled = zo.inCurrentNode;
            delayTimer = 0.5f;
        }
    }

    public void Update() 
    {
        if (!activated) 
        {
            if (delayTimer > 0) 
                delayTimer -= Time.deltaTime;
            else if (!GM.Z.InCombat)
                Activate(true);
        }
    }
    
    public void OnDestroy() 
    {
        if (GM.Z != null)
            GM.Z.OnNodeChange -= OnNodeChange;
    }
}
