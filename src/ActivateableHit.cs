/*
 * On a hit it either turns on for good (oneWay) or flips its state on every hit.
 */
using UnityEngine;

public class ActivateableHit : Activateable 
{
    public bool oneWay;

    public override void Hit(Entity source, DamageType type, int value)
    {
        if (oneWay)
            Activate(true);
        else
            ActivateToggle();
    }
}
