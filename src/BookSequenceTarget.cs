/*
 * Registers the object as a sequence-gesture target, and on a valid sequence toggles the
 * Activateable on the same object.
 */
using UnityEngine;

[RequireComponent(typeof(Activateable))]
public class BookSequenceTarget : BookTarget 
{
    public BookSequence seq;
    Activateable sequenceActivateable;

    public override void Awake()
    {
        base.Awake();
        GetComponent<ZoneObject>().bookTarget = GestureShape.Sequence;
        sequenceActivateable = GetComponent<Activateable>();
    }

    public void ValidSequence()
    {
        sequenceActivateable.ActivateToggle();
    }
}
