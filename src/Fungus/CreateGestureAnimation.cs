/*
 * Cutscene command that instantiates a DialogGestureAnimation prefab at a fixed position or at a
 * named object's position. It gives the new instance the chosen gesture and continues the flow at
 * once. The position lookup runs before instantiation, so a found object's position wins over the
 * typed-in one.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Create Gesture Animation", 
                 "Create a gesture animation at object or position.")]
    [AddComponentMenu("")]
    public class CreateGestureAnimation : Command
    {
        [Tooltip("Gesture Animation Prefab")]
        [SerializeField] protected DialogGestureAnimation prefab;
        [Tooltip("Gesture")]
        [SerializeField] protected DialogGestureAnimation.Gesture gesture;
        [Tooltip("Position to Create At")]
        [SerializeField] protected Vector2 createPosition;
        [Tooltip("Object Position to Create At")]
        [SerializeField] protected string createPosObjectName;

        public override void OnEnter()
        {
            // A found object's position overwrites the serialized createPosition field itself, so
            // the command keeps that value afterwards. If the object is missing, the position
            // stored last is used. Because the field is a Vector2, the object's z is dropped and
            // the instance is created at z 0.
            if (!string.IsNullOrEmpty(createPosObjectName)) {
                GameObject createObject = GameObject.Find(createPosObjectName);
                if (createObject != null) {
                    createPosition = createObject.transform.position;
                } else {
                    Debug.LogError("Error: Could not find create at object. " + createPosObjectName);
                }
            }

            if (prefab != null) {
                DialogGestureAnimation anim = Instantiate(prefab, createPosition, Quaternion.identity);
                // Setting the name to the prefab's removes the "(Clone)" suffix Unity adds, so the
                // instance can be found by the prefab name.
                anim.name = prefab.name;
                // The gesture is set after Instantiate returns, so the instance's Awake has
                // already run without it, and its Start will see it.
                anim.gesture = gesture;
            } else {
                Debug.LogError("Error: Object prefab to create was null.");
            }

            Continue();
        }

        public override string GetSummary()
        {
            if (prefab != null) {
                if (!string.IsNullOrEmpty(createPosObjectName)) {
                    return "Create gesture animation" + gesture.ToString() + " at " + createPosObjectName;
                } else {
                    return "Create gesture animation" + gesture.ToString() + " at " + createPosition;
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
