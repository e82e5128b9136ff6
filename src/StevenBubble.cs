/*
 * A circle-gesture skill that bubbles every IBubbleTarget within the gesture radius and remembers
 * them so a later tap can pop one. Use blows immediately and clears InProgress at once.
 * StevenMoveInteractPop calls Pop, which taps and removes at most one target per call.
 */
using UnityEngine;
using System.Collections.Generic;

public class StevenBubble : CharacterSkill
{
    readonly List<IBubbleTarget> bubbledTargets = new List<IBubbleTarget>();

    public LayerMask bubbleMask;
    public float maxRadius;
    public AudioClip bubbleSnd;

    public override GestureShape Shape {
        get { return GestureShape.Circle; }
    }

    public override Vector3 Use() {
        Blow(input.origin, Vector3.Distance(input.origin, input.end));
        InProgress = false;

        return Vector3.zero;
    }

    void Blow (Vector3 centerPos, float radius) {
        // The radius is the distance from the gesture origin to its end, capped at maxRadius.
        if (radius > maxRadius) radius = maxRadius;
        Collider2D[] cols = Physics2D.OverlapCircleAll(centerPos, radius, bubbleMask);

        foreach (Collider2D col in cols) {
            IBubbleTarget target = col.GetComponent<IBubbleTarget>();
            if (target != null) {
                GM.S.PlayEffectOnce(bubbleSnd, 1);
                target.Bubble();
                // There is no duplicate check, so a target blown twice is listed twice.
                bubbledTargets.Add(target);
            }
        }
    }

    public bool Pop (Vector3 origin) {
        int numHit = 0;
        IBubbleTarget hitTarget = null;
        foreach (IBubbleTarget target in bubbledTargets) {
            // The cast uses Unity's destroyed-object equality, so targets destroyed since bubbling
            // are skipped, though they stay in the list.
            if ((MonoBehaviour)target == null) {
                continue;
            }
            if (Vector2.Distance(origin, target.BubblePos) < 0.7f) {
                target.BubbleTap();
                numHit++;
                hitTarget = target;
                // Only the first target within 0.7 units is popped. If none is that close,
                // hitTarget stays null and the list is unchanged.
                break;
            }
        }
        bubbledTargets.Remove(hitTarget);

        return numHit > 0;
    }
}
