/*
 * Cutscene command that makes the camera follow an object found by name, through GM.C.CamFollow,
 * and continues at once. Unlike the move commands, it has no fallback position.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Follow Camera", 
                 "Set the camera to follow an object by name.")]
    [AddComponentMenu("")]
    public class FollowCamera : Command
    {
        [Tooltip("Object to Follow")]
        [SerializeField] protected string followObjectName;

        public override void OnEnter()
        {
            // A missing name or object still continues after logging the error.
            if (!string.IsNullOrEmpty(followObjectName)) {
                // GameObject.Find returns only active objects, so an inactive target is logged as
                // not found.
                GameObject followObj = GameObject.Find(followObjectName);
                if (followObj != null) {
                    GM.C.CamFollow(followObj.transform);
                } else {
                    Debug.LogError("Error: Could not find follow object. " + followObjectName);
                }
            } else {
                Debug.LogError("Error: No follow object specified.");
            }
            Continue();
        }

        /// <summary>
        /// The summary flags an empty name as an error, the same case OnEnter logs at runtime.
        /// </summary>
        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(followObjectName)) {
                return "Follow camera on " + followObjectName;
            } else {
                return "Error: No follow object specified.";
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
