/*
 * Cutscene command that tweens a named prop to a fixed position or to a named object's position
 * through its DialogProp. The flow continues at once while the prop is still moving.
 */
using UnityEngine;
using Fungus;
using DG.Tweening;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Move Prop", 
                 "Move a prop to object or position.")]
    [AddComponentMenu("")]
    public class MoveProp : Command
    {
        [Tooltip("Prop to Animate")]
        [SerializeField] protected string propName;
        [Tooltip("Position to Move To")]
        [SerializeField] protected Vector2 movePosition;
        [Tooltip("Speed to Move At")]
        [SerializeField] protected float speed;
        [Tooltip("Object to Move To")]
        [SerializeField] protected string moveObjectName;
        
        public override void OnEnter()
        {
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

            GameObject prop = GameObject.Find(propName);
            if (prop != null) {
                DialogProp dp = prop.GetComponent<DialogProp>();
                if (dp != null) {
                    // The speed is in units per second. A speed of zero, or close to it, falls
                    // back to 3, so a 6-unit move then takes 2 seconds. Negative values are passed
                    // through unchanged.
                    dp.Move(movePosition, !Mathf.Approximately(speed, 0) ? speed : 3);
                } else {
                    Debug.LogError ("Error: Prop did not have DialogProp component attached. " + propName);
                }
            } else {
                Debug.LogError("Error: Could not find prop to move. " + propName);
            }

            // The command does not wait for the tween; DialogProp switches the prop back to idle
            // when the tween completes.
            Continue();
        }

        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(moveObjectName)) {
                // The summary shows the object name when one is set, otherwise the stored
                // position.
                return propName + " move to " + moveObjectName;
            } else {
                return propName + " move to " + movePosition;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
