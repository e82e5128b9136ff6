/*
 * Cutscene command that looks up a prop by name. Through its DialogProp it plays an animation and
 * sets the horizontal flip, then continues the flow at once without waiting for the animation to
 * finish.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Animate Prop", 
                 "Animate or flip a prop.")]
    [AddComponentMenu("")]
    public class AnimateProp : Command
    {
        [Tooltip("Prop to Animate")]
        [SerializeField] protected string propName;
        [Tooltip("Animation Name")]
        [SerializeField] protected string animName;
        [Tooltip("Loop")]
        [SerializeField] protected bool loop;
        [Tooltip("Flip X")]
        [SerializeField] protected bool flipX;

        public override void OnEnter()
        {
            // A missing object or a missing DialogProp only logs an error, and the block still
            // continues.
            GameObject prop = GameObject.Find(propName);
            if (prop != null) {
                DialogProp dp = prop.GetComponent<DialogProp>();
                if (dp != null) {
                    if (!string.IsNullOrEmpty(animName)) {
                        dp.PlayAnim(animName, loop);
                    }
                    // Flip is applied on every run, even when no animation name is set, so an
                    // unticked flipX turns the prop back to unflipped.
                    dp.Flip(flipX);
                } else {
                    Debug.LogError ("Error: Prop did not have DialogProp component attached. " + propName);
                }
            } else {
                Debug.LogError("Error: Could not find prop to move. " + propName);
            }

            Continue();
        }

        /// <summary>
        /// The animation part is left out when no name is set, as in "Door flip=False".
        /// </summary>
        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(animName)) {
                return propName + " anim " + animName + " and flip=" + flipX;
            } else {
                return propName + " flip=" + flipX;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
