using UnityEngine;
using System.Collections;

/// <summary>
/// The carried object comes from GarnetPickup, so that component must be on the same object.
/// </summary>
[RequireComponent(typeof(GarnetPickup))]
public class GarnetThrow : CharacterSkill
{
    public int damage;
    public float throwSpeed;

    public LayerMask throwMask;
    public LayerMask pressureMask;
    public LayerMask pitMask;

    GarnetPickup pickupSkill;
    Coroutine throwRoutine;
    Entity throwTarget;

    public override GestureShape Shape {
        get { return GestureShape.DownArrow; }
    }

    /// <summary>
    /// Caches the pickup skill, which Target and Use read on every gesture.
    /// </summary>
    public override void Awake() {
        base.Awake();
        pickupSkill = GetComponent<GarnetPickup>();
    }

    // Check if throwing an object
    public override bool Target(GestureData gData) {
        // Cleared on every call so a pad found earlier is not thrown at after the aim moves off
        // it.
        throwTarget = null;
        if (pickupSkill.Grabbing)
        {
            input = gData;
            // Try to target a pressure pad, otherwise aim in front of player
            if (input.final)
            {
                // Check if pit is in the way, and if so, fall there instead
                if (Physics2D.OverlapPoint(gData.origin, pitMask) != null)
                {
                    RaycastHit2D hit = Physics2D.Linecast(owner.pos, gData.origin, pitMask);
                    // Linecast didn't find a pit edge, that means target position is inside a pit
                    if (hit.collider == null)
                    {
                        // The aim point is inside a pit with no edge on the line from the player,
                        // so the throw is not confirmed.
                        input.final = false; 
                    }
                    else
                    {
                        // A pit edge was found, so the throw lands at that edge instead of past
                        // it.
                        input.end = input.origin = hit.point;
                    }
                }

                // Search for a target in front of the cursor position first
                Vector3 closestPoint;
                ActivateablePressure targetPad = FindTarget<ActivateablePressure>(owner, gData.origin, pressureMask, out closestPoint);
                throwTarget = (targetPad != null) ? targetPad.entity : null;

                // If target is found, aim at it's center position
                if (throwTarget != null) {
                    MoveToPos = closestPoint;
                    throwTarget.InteractFlash();
                    // The throw aims at the pad's collider center, while the move goes to the
                    // pad's closest point.
                    input.end = input.origin = throwTarget.col.bounds.center;
                }
                else {
                    MoveToPos = gData.origin;
                }
            }

            // Only a finished gesture triggers the skill, and only while something is carried.
            return gData.final;
        }

        return false;
    }

    public override Vector3 Use() {
        // Only one throw may run at a time; throwRoutine is cleared when the coroutine ends.
        if (throwRoutine != null) {
            Debug.LogError("Error: Skill coroutine hasn't finished yet.");
            return Vector3.zero;
        }

        if (pickupSkill.Grabbing)
        {
            InProgress = true;
            Vector3 throwDir = input.end - owner.pos;
            throwRoutine = StartCoroutine(ThrowRoutine(input));
            return throwDir;
        }

        return Vector3.zero;
    }

    IEnumerator ThrowRoutine(GestureData inputData) {
        // The pickup skill performs the throw itself; this skill waits for it and then for the
        // owner's animation.
        yield return pickupSkill.ThrowRoutine(inputData, throwTarget, false);
        yield return owner.WaitForAnim();

        // InProgress is cleared only after both waits, so the skill stays busy until the animation
        // ends.
        InProgress = false;
        throwRoutine = null;
    }
}
