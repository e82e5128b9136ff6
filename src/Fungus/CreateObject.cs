/*
 * Cutscene command that spawns a prefab at a fixed position or at a named object's position and
 * names the new object. If the object has an Enemy component, that Enemy is reported to GM.D. With
 * the duplicate check on, nothing is created when an object with the target name already exists.
 * The flow continues at once in every case.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Create Object", 
                 "Create an object at object or position.")]
    [AddComponentMenu("")]
    public class CreateObject : Command
    {
        [Tooltip("Object Prefab")]
        [SerializeField] protected GameObject prefab;
        [Tooltip("Created Object Name")]
        [SerializeField] protected string createdObjectName;
        [Tooltip("Check for Duplicates")]
        [SerializeField] protected bool dupCheck;
        [Tooltip("Position to Create At")]
        [SerializeField] protected Vector2 createPosition;
        [Tooltip("Object Position to Create At")]
        [SerializeField] protected string createPosObjectName;

        public override void OnEnter()
        {
            // A found object's position overwrites the serialized field. A missing object leaves
            // the previous position in place and only logs.
            if (!string.IsNullOrEmpty(createPosObjectName)) {
                GameObject createObject = GameObject.Find(createPosObjectName);
                if (createObject != null) {
                    createPosition = createObject.transform.position;
                } else {
                    Debug.LogError("Error: Could not find create at object. " + createPosObjectName);
                }
            }

            // The duplicate check runs before the null-prefab check, so a hit continues silently,
            // even when the prefab is unset.
            if (dupCheck && GameObject.Find(createdObjectName) != null) {
                Continue();
                return;
            }

            if (prefab != null) {
                GameObject newObj = Instantiate(prefab, createPosition, Quaternion.identity);
                // An empty name falls back to the prefab's name, which also removes Unity's
                // "(Clone)" suffix.
                newObj.name = string.IsNullOrEmpty(createdObjectName) ? prefab.name : createdObjectName;
                // Only an Enemy on the root object is reported. Children are not searched.
                Enemy e = newObj.GetComponent<Enemy>();
                if (e != null) {
                    GM.D.DialogEnemyCreated(e);
                }
            } else {
                Debug.LogError("Error: Object prefab to create was null.");
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (prefab != null) {
                if (!string.IsNullOrEmpty(createPosObjectName)) {
                    return "Create " + prefab.name + " at " + createPosObjectName;
                } else {
                    return "Create " + prefab.name + " at " + createPosition;
                }
            } else {
                return "Error: Prefab must not be null.";
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
