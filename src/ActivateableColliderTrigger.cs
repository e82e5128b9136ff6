/*
 * Stays active while at least one Steven collider overlaps its trigger. Enter and exit adjust a
 * count, and Update applies that count every frame.
 */
using UnityEngine;

public class ActivateableColliderTrigger : Activateable 
{
	int triggerCount;

	public void OnTriggerEnter2D(Collider2D coll) 
	{
		Steven s = coll.GetComponent<Steven>();
		if (s != null)
			triggerCount++;
	}

	public void OnTriggerExit2D(Collider2D coll) 
	{
		Steven s = coll.GetComponent<Steven>();
		if (s != null)
			triggerCount--;
	}
	
	public void Update() 
	{
		Activate(triggerCount > 0);
	}
}
