/*
 * Loops a tutorial animation that traces a gesture path with a Vectrosity line. Start builds the
 * waypoints, either a generated circle or the world positions under a child named after the
 * gesture, then destroys the authoring shapes and starts DrawRoutine. That routine grows the line
 * one segment at a time at fixed speed, pauses, clears it and repeats while enabled. Update hides
 * the line during live gesture detection or, for book gestures, while the book panel is closed.
 * GM.tutorial stays true for the object's lifetime.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Vectrosity;

public class DialogGestureAnimation : MonoBehaviour
{
	public enum Gesture
	{
		Line,
		UpArrow,
		DownArrow,
		Circle,
		PullBack,
		WindUp,
		SpearThrow,
		Illusion,
		Sequence,
		Time,
		Travel,
		SpearThrow1,
		SpearThrow2,
		Whip1,
		Whip2
	}

	public Color lineColor;
	public Gesture gesture;

	VectorLine line;
	List<Vector3> waypoints;
	float drawSpeed = 3;
	bool bookGesture;
	Vector3 lineOffset;

	public void Start()
	{
		// Shifts every waypoint 5 units toward the camera so the line draws in front of the scene.
		lineOffset = Camera.main.transform.rotation * Vector3.back * 5;

		if (gesture == Gesture.Circle)
		{
			Vector3 centerPos = transform.position + new Vector3(-0.35f, -0.3f);
			Vector3 wayDir = Vector3.left * 2.5f;
			Quaternion way_rotation = Quaternion.AngleAxis(10, Vector3.back);

			waypoints = new List<Vector3>(37);
			// 37 points 10 degrees apart close a full loop, with the last point repeating the
			// first.
			for (int i=0; i <= 36; i++)
			{
				waypoints.Add(centerPos + wayDir + lineOffset);
				wayDir = way_rotation * wayDir;
			}

			drawSpeed *= 2;
		}
		else
		{
			Transform shape = transform.Find(gesture.ToString());
			if (shape == null)
			{
				Debug.LogError("No shape definition found in children");
				return;
			}

			waypoints = new List<Vector3>(shape.childCount);
			for (int i=0; i < shape.childCount; i++)
			{
				waypoints.Add(shape.GetChild(i).position + lineOffset);
			}
		}

		GM.tutorial = true;

		foreach (DialogGestureShape g in GetComponentsInChildren<DialogGestureShape>())
		{
			Destroy(g.gameObject);
		}

		line = new VectorLine("GestureAnimationLine", new List<Vector3>(), 20, LineType.Continuous);
		line.color = lineColor;
		line.joins = Joins.Weld;
		line.continuousTexture = true;
		line.textureScale = 2;
		line.endCap = "GestureLineCap";

		if (gesture == Gesture.Illusion || gesture == Gesture.Time || gesture == Gesture.Travel || gesture == Gesture.Sequence)
		{
			bookGesture = true;
			line.color = lineColor = Color.black;
		}

		StartCoroutine(DrawRoutine());
	}

	IEnumerator DrawRoutine()
	{
		while (enabled)
		{
			line.points3.Clear();
			line.points3.Add(waypoints[0]);
			line.points3.Add(waypoints[0]);
			line.Draw3DAuto();

			for (int i=1; i < waypoints.Count; i++)
			{
				int pointIndex = i;
				// The tween slides the newest point from the previous waypoint to this one.
				// pointIndex copies i because a for loop variable is shared by every closure.
				Tween t = DOTween.To(()=> line.points3[pointIndex], (point)=> line.points3[pointIndex] = point, waypoints[pointIndex], drawSpeed);
				yield return t.SetSpeedBased().SetEase(Ease.Linear).SetUpdate(true).WaitForCompletion();
				// A trailing point for the next tween is added after every waypoint except the
				// last.
				if (i < waypoints.Count - 1)
					line.points3.Add(waypoints[pointIndex]);
			}
			yield return new WaitForSecondsRealtime(0.5f);
			line.points3.Clear();
			line.StopDrawing3DAuto();
			yield return new WaitForSecondsRealtime(0.1f);
		}
	}
	
	public void Update()
	{
		if (line.isAutoDrawing)
		{
			bool hideLine = GestureDetect.detectInProgress || (bookGesture && !ZoneUI.I.bookPanel.activeSelf);
			line.color = hideLine ? Color.clear : lineColor;
		}
	}

	public void OnDestroy()
	{
		GM.tutorial = false;
		VectorLine.Destroy(ref line);
	}
}
