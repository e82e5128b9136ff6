/*
 * Cutscene command that detaches the main camera from its follow target and tweens it to a fixed
 * position or to a named object's position. The flow continues only when the tween has finished.
 */
using UnityEngine;
using Fungus;
using DG.Tweening;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Move Camera", 
                 "Move the camera to object or position.")]
    [AddComponentMenu("")]
    public class MoveCamera : Command
    {
        [Tooltip("Object to Move To")]
        [SerializeField] protected string moveObjectName;
        [Tooltip("Position to Move To")]
        [SerializeField] protected Vector2 movePosition;
        [Tooltip("Duration of Move")]
        [SerializeField] protected float moveDuration;

        public override void OnEnter()
        {
            // The main camera must carry a CameraFollow. This command works on it directly instead
            // of going through GM.C.
            var camFollow = Camera.main.GetComponent<CameraFollow>();

            if (!string.IsNullOrEmpty(moveObjectName)) {
                GameObject moveObject = GameObject.Find(moveObjectName);
                if (moveObject != null) {
                    // A found object's position overwrites movePosition on the command. A missing
                    // object logs and keeps the stored position.
                    movePosition = moveObject.transform.position;
                } else {
                    Debug.LogError("Error: Could not find move to object. " + moveObjectName);
                }
            }

            // The old target is cleared before the tween and is not restored in this command.
            camFollow.target = null;
            // Continue is called inside the completion callback, so the block waits about
            // moveDuration. SnapTruePos runs before Continue, so it has already been called when
            // the next command starts.
            camFollow.TweenToPosition(movePosition, moveDuration, () => {
                camFollow.SnapTruePos();
                Continue();
            });
        }

        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(moveObjectName)) {
                return "Move camera to " + moveObjectName;
            } else {
                return "Move camera to " + movePosition;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
