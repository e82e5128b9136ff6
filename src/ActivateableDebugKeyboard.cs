/*
 * Flips the activated state each time the configured key is pressed.
 */
using UnityEngine;

public class ActivateableDebugKeyboard : Activateable 
{
	public KeyCode debugKey;

	void Update() 
	{
		if (Input.GetKeyDown(debugKey))
			ActivateToggle();
	}
}
