/*
 * Moves the view at once to the node of the moveTo warp when Steven enters. The destination's
 * justWarpedTo flag keeps Steven, who arrives inside that trigger, from warping straight back;
 * leaving the trigger clears the flag.
 */
using UnityEngine;

using ZE;

[RequireComponent(typeof(ZoneObject))]
public class NodeWarp : Entity {

	[Header("Node Warp Properties")]
	public NodeWarp moveTo;

	[HideInInspector]
	public bool justWarpedTo = false;

	public void OnTriggerEnter2D(Collider2D coll) {
		if(!justWarpedTo && coll.GetComponent<Steven>()) {
			NodePos destNode = moveTo.zo.parentNode;
			moveTo.justWarpedTo = true;
			GM.C.NodeTransitionInstant(destNode.x, destNode.y, moveTo.pos);
		}
	}

	public void OnTriggerExit2D(Collider2D coll) {
		if(coll.GetComponent<Steven>()) {
			justWarpedTo = false;
		}
	}
}
