/*
 * Cutscene command that moves a character from GM.C to a fixed position or to a named object's
 * position. The character is placed instantly, walked there, or, for an inactive gem, switched in
 * at the target. The active gem can be moved in place of the chosen character.
 */
using UnityEngine;
using Fungus;
using DG.Tweening;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Move Character", 
                 "Move a character to object or position.")]
    [AddComponentMenu("")]
    public class MoveCharacter : Command
    {
        [Tooltip("Character to Move")]
        [SerializeField] protected CharacterManager.Characters character;
        [Tooltip("Move Active Gem Instead")]
        [SerializeField] protected bool moveActiveGem;
        [Tooltip("Position to Move To")]
        [SerializeField] protected Vector2 movePosition;
        [Tooltip("Object to Move To")]
        [SerializeField] protected string moveObjectName;
        [Tooltip("Instant?")]
        [SerializeField] protected bool moveInstant;
        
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

            var c = GM.C.Get(character);
            // moveActiveGem takes effect only while an active gem exists; otherwise the chosen
            // character is moved.
            if (moveActiveGem && GM.C.activeGem != null) {
                c = GM.C.activeGem;
            }

            if (c != null) {
                var gem = c as CharacterGem;
                // An inactive gem is switched in at the target position instead of being moved, and
                // the command continues once the switch is done.
                if (gem != null && !gem.isActiveAndEnabled) {
                    GM.C.SwitchGem(gem, movePosition, () => { Continue(); });
                    return;
                } else if (moveInstant) {
                    // Instant mode sets the transform directly and does not call c.Move.
                    c.transform.position = movePosition;
                } else {
                    c.Move(movePosition);
                }
            }
            // Otherwise the command continues right away, without waiting for the walk to finish.
            Continue();
        }

        /// <summary>
        /// The summary names the chosen character even when moveActiveGem will move the active gem
        /// instead.
        /// </summary>
        public override string GetSummary()
        {
            if (!string.IsNullOrEmpty(moveObjectName)) {
                return character.ToString() + " move to " + moveObjectName;
            } else {
                return character.ToString() + " move to " + movePosition;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
