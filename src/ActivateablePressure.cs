/*
 * Active while a Throwable sits fully inside the plate's collider bounds.
 */
using UnityEngine;

public class ActivateablePressure : Activateable 
{
	int triggerCount;
    
    public void FixedUpdate() 
    {
        // The count is rebuilt every physics step: FixedUpdate sets it to zero, the
        // OnTriggerStay2D callbacks that follow count the throwables that are fully contained, and
        // LateUpdate applies the result once the component is initialized and in the current node.
        triggerCount = 0;
    }

	public void OnTriggerStay2D(Collider2D coll) 
	{
		Throwable throwable = coll.GetComponent<Throwable>();
		if (throwable != null)
        {
            Bounds b = entity.col.bounds;
            Bounds bb = coll.bounds;
            if (b.Contains(bb.min))
                if (b.Contains(coll.bounds.max))
                    triggerCount++;
		}
    }

    public void LateUpdate() 
    {
        if (initialized && entity.inCurrentNode)
		    Activate(triggerCount > 0);
	}
}
