using System.Collections.Generic;
using UnityEngine;
using ZE;

/// <summary>
/// Ties an object to the zone cell its position lies in. ZoneManager tells it on each room change
/// whether that cell belongs to the current room.
/// </summary>
public class ZoneObject : MonoBehaviour {
	public bool inCurrentNode;
	/// <summary>
	/// Book glyph that acts on this object; None when no glyph does.
	/// </summary>
	public GestureShape bookTarget = GestureShape.None;

	List<NodePos> parentNodeList;

	/// <summary>
	/// Cells whose rect holds the object's position, worked out once the zone is loaded; empty when
	/// it lies outside the grid.
	/// </summary>
	public List<NodePos> parentNodes {
		get {
			if (parentNodeList == null) {
				parentNodeList = new List<NodePos>();
				foreach (Node node in GM.Z.zone.nodes) {
					if (node.rect.Contains(transform.position)) {
						parentNodeList.Add(node.pos);
					}
				}
			}
			return parentNodeList;
		}
	}

	public NodePos parentNode {
		get { return parentNodes[0]; }
	}

	public void UpdateInCurrentNode(List<NodePos> nodes) {
		inCurrentNode = parentNodes.Exists(nodes.Contains);
	}
}
