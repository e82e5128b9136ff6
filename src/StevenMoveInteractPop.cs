/*
 * A tap skill that acts only on the final tap. It first tries to pop a bubble through
 * StevenBubble, then looks for an interactable near the tap end, and otherwise moves to the tapped
 * spot. Target stores the interact target and its approach point. InRange and Use rely on that
 * stored target, and Use clears it after interacting so the interaction fires once.
 */
using UnityEngine;

public class StevenMoveInteractPop : CharacterSkill
{
    public LayerMask interactMask;
    public MoveGuide moveGuidePrefab;
    MoveGuide moveGuide;

    StevenBubble bubble;

    public AudioClip popSnd;

    public AudioClip interactSnd;

    ActivateableInteract interactTarget;
    Vector3 interactTargetClosestPoint;

    public override GestureShape Shape {
        get { return GestureShape.Tap; }
    }

    public override void Awake() {
        base.Awake();

        bubble = GetComponent<StevenBubble>();

        moveGuide = Instantiate<MoveGuide>(moveGuidePrefab);
        moveGuide.Init(GestureDetect.stevenColor);
    }

    public override bool Target(GestureData gData) {
        if (gData.final) {
            input = gData;

            // actions happen when user finishes input
            if (bubble.Pop(gData.origin)) {
                GM.S.PlayEffectOnce(popSnd, 1);
                MoveToPos = owner.pos;
                // A successful pop sets MoveToPos to the owner's own position and returns false,
                // so no interaction or move follows.
                return false; // Pop doesn't take any frames
            }
            
            // == end bubble


            // == begin try interact
            
            // Interact target can be aimed at the end point
            interactTarget = FindTarget<ActivateableInteract>(owner, gData.end, interactMask, out interactTargetClosestPoint);
            if (interactTarget != null) {

                // Front-only interactables are approached at the bottom centre of their collider,
                // which replaces the closest point that FindTarget gave.
                if (interactTarget.interactFrontOnly) {
                    Bounds colBounds = interactTarget.entity.col.bounds;
                    interactTargetClosestPoint = new Vector3(colBounds.center.x, colBounds.min.y);
                }

                GM.S.PlayEffectOnce(interactSnd, 1);

                MoveToPos = interactTargetClosestPoint;
                interactTarget.entity.InteractFlash();

            }
            else {

                // == do open space tap move action

                MoveToPos = gData.origin;
                moveGuide.Play(gData.origin);
            }

            // == end interact

            return true;
        }

        return false;
    }

    public override bool InRange() {
        if (interactTarget != null) {
            float dist = Vector3.Distance(owner.pos, interactTargetClosestPoint);
            // Range is measured to the stored approach point. With no target, this always reports
            // out of range.
            return dist < range;
        }

        return false;
    }

    public override Vector3 Use() {
        if (interactTarget != null) {
            // Clearing the target stops a later Use or InRange from acting on the same
            // interactable again.
            interactTarget.Interact();
            interactTarget = null;
        }

        return base.Use();
    }
}
