/*
 * Cutscene command that destroys a scene object found by name and continues at once.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Destroy Object", 
                 "Destroy an object.")]
    [AddComponentMenu("")]
    public class DestroyObject : Command
    {
        [Tooltip("Object Name")]
        [SerializeField] protected string objName;
        
        public override void OnEnter()
        {
            // An empty name does nothing and logs nothing at runtime; only the editor summary
            // flags it. Unity defers Destroy until the end of the current frame, so commands that
            // run in the same frame can still find the object.
            if (!string.IsNullOrEmpty(objName)) {
                GameObject destroyObject = GameObject.Find(objName);
                if (destroyObject != null) {
                    GameObject.Destroy(destroyObject);
                } else {
                    Debug.LogError("Error: Could not find object to destroy. " + objName);
                }
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(objName)) {
                return "Destroy " + objName;
            } else {
                return "Error: Object name must not be empty.";
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
