/*
 * Fades out and stops colliding when the player moves to a node above the obstacle's parent node,
 * and fades back in otherwise. It reacts only if it belongs to at least one node.
 */
using UnityEngine;
using DG.Tweening;

[RequireComponent(typeof(ZoneObject))]
public class TallObstacle : EntityBehavior 
{
    tk2dSprite sp;
    Collider2D col;
    ZoneObject zo;

    public void Start() 
    {
        sp = GetComponentInChildren<tk2dSprite>();
        col = GetComponentInChildren<Collider2D>();
        zo = GetComponent<ZoneObject>();
        GM.Z.OnNodeChange += OnNodeChange;
    }

    public void OnDestroy()
    {
        if (GM.Z != null)
            GM.Z.OnNodeChange -= OnNodeChange;
    }

    void OnNodeChange(ZE.Node nextNode, NodeChange state) 
    {
        if (state == NodeChange.Start && zo.parentNodes.Count > 0) {
            if (nextNode.pos.y > zo.parentNode.y) {
                if (col != null) col.enabled = false;
                sp.DOFade(0, 0.2f);
            } else {
                if (col != null) col.enabled = true;
                // The fade-in is delayed so that its 0.15 seconds end exactly when the node
                // transition ends.
                sp.DOFade(1, 0.15f).SetDelay(ZoneManager.NODE_TRANSITION_TIME - 0.15f);
            }
        }
    }
}
