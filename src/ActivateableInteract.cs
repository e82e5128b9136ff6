/*
 * Turns on when interacted with; subclasses override Interact to add conditions.
 */
using UnityEngine;

public class ActivateableInteract : Activateable 
{
	public bool interactFrontOnly;

	public virtual void Interact()
	{
		Activate(true);
	}
}
