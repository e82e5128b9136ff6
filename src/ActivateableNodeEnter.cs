/*
 * On while the player is in this object's zone node and off after they leave. Start reads any
 * saved state right away instead of using the base delayed restore, then listens for finished node
 * changes.
 */
using UnityEngine;

[RequireComponent(typeof(ZoneObject))]
public class ActivateableNodeEnter : Activateable 
{
    public bool onlyTriggerOnce;
	bool alreadyTriggered;

    ZoneObject zo;
    
	public override void Awake() {
        base.Awake();
        zo = GetComponent<ZoneObject>();
    }

    public override void Start() 
    {
        if (!string.IsNullOrEmpty(saveStateEvent))
            activated = GM.SG.GetEvent(saveStateEvent, activated);
        GM.Z.OnNodeChange += OnNodeChange;
    }

    public void OnDestroy()
    {
        if (GM.Z != null)
            GM.Z.OnNodeChange -= OnNodeChange;
    }

    void OnNodeChange(ZE.Node nextNode, NodeChange state) 
    {
        if (state == NodeChange.End) 
        {
            // With onlyTriggerOnce, it turns on only at the first entry. Later entries leave it
            // off, but leaving the node still forces it off.
            if (!zo.inCurrentNode)
                Activate(false);
            else if (!onlyTriggerOnce || !alreadyTriggered)
            {
                Activate(true);
                alreadyTriggered = true;
            }
        }
    }
}
