/*
 * Selecting a single point also draws the gizmos of its whole parent shape.
 */
using UnityEngine;

public class DialogGesturePoint : MonoBehaviour 
{
	public void OnDrawGizmosSelected()
	{
		GetComponentInParent<DialogGestureShape>().OnDrawGizmosSelected();
	}
}
