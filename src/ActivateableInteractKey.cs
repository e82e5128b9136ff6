/*
 * Spends one zone key to activate, but only while it is still off and a key is held.
 */
using UnityEngine;

public class ActivateableInteractKey : ActivateableInteract 
{
	public override void Interact()
	{
		if (!activated && GM.Z.Keys > 0) 
		{
			GM.Z.Keys--;
			base.Interact();
		}
	}
}
