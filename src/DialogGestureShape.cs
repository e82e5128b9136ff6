/*
 * Editor gizmos for a gesture shape: a yellow sphere at its origin, magenta spheres at the child
 * points, and lines joining them in child order.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogGestureShape : MonoBehaviour 
{
	public void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere(transform.position, 0.1f);

		Gizmos.color = Color.magenta;

		List<Vector3> pointPositions = new List<Vector3>(transform.childCount);
		for (int i=0; i < transform.childCount; i++)
		{
			pointPositions.Add(transform.GetChild(i).position);
			Gizmos.DrawSphere(pointPositions[i], 0.1f);
		}
		for (int i=1; i < pointPositions.Count; i++)
		{
			Gizmos.DrawLine(pointPositions[i-1], pointPositions[i]);
		}
	}
}
