/*
 * Registers a moving RVO obstacle shaped as an octagon around this object's BoxCollider2D, mapping
 * the collider's 2D x and y onto the RVO x and z axes. Start widens the footprint by the first
 * graph's node size times its collision diameter. CreateObstacles builds the vertices in world
 * coordinates, and the gizmo pass draws the stored outline.
 */
using UnityEngine;
using Pathfinding;
using Pathfinding.RVO;

[RequireComponent(typeof(BoxCollider2D))]
public class RVO2DBoxColliderObstacle : RVOObstacle {
	Vector3[] _verts;
	private Vector3 _sizeOffset = Vector3.one;

	protected override bool StaticObstacle {
		get {
			return false;
		}
	}

	protected override bool ExecuteInEditor {
		get {
			return true;
		}
	}

	protected override bool LocalCoordinates {
		get {
			return false;
		}
	}

	protected override float Height {
		get {
			return 1;
		}
	}

	new public void Start() {
		base.Start();

		if (AstarPath.active != null) {
			// Graph 0 must be a GridGraph, or this cast throws.
			var graph = (GridGraph)AstarPath.active.graphs[0];
			_sizeOffset = Vector3.one * graph.nodeSize * graph.collision.diameter;
		}
	}

	protected override void CreateObstacles() {
		var col = this.GetComponent<BoxCollider2D>();

		var bounds = col.bounds;
		// The offset grows all three axes, but only x and y are used below.
		bounds.size += _sizeOffset;

		// Unit octagon whose corners are cut at 0.7 of the half-extent.
		_verts = new Vector3[] {
			new Vector3(0.7f, 0, -1),
			new Vector3(1, 0, -0.7f),
			new Vector3(1, 0, 0.7f),
			new Vector3(0.7f, 0, 1),
			new Vector3(-0.7f, 0, 1),
			new Vector3(-1, 0, 0.7f),
			new Vector3(-1, 0, -0.7f),
			new Vector3(-0.7f, 0, -1),
		};


		// Scale the shape up to match the bounds size
		for (var i = 0; i < _verts.Length; i++) {
			// With bounds size (2,4) and center (10,5), the vertex (0.7,0,-1) becomes (0.7,0,-2)
			// after scaling and (10.7,0,3) after offsetting.
			_verts[i].Scale(new Vector3(bounds.size.x * 0.5f, 0, bounds.size.y * 0.5f));
			_verts[i] += new Vector3(bounds.center.x, 0, bounds.center.y);
		}

		this.AddObstacle(_verts, Height);
	}

	protected override bool AreGizmosDirty() {
		return false;
	}

	public void OnDrawGizmos() {
		if (this._verts != null && this._verts.Length > 0) {
			for (var i = 1; i < this._verts.Length; i++) {
				// Edges alternate colour by index, and the closing edge from the last vertex back
				// to the first is green.
				Debug.DrawLine(ClassExtensions.SwapYZ(this._verts[i - 1]), ClassExtensions.SwapYZ(this._verts[i]), i % 2 == 0 ? Color.green : Color.red);
			}

			Debug.DrawLine(ClassExtensions.SwapYZ(this._verts[this._verts.Length - 1]), ClassExtensions.SwapYZ(this._verts[0]), Color.green);
		}
	}

	public void OnDrawGizmosSelected() { }
}
