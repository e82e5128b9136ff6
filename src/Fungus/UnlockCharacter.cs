/*
 * Cutscene command that unlocks a character in GM.SG and asks GM.C to spawn it at a fixed position
 * or at a named object's position.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Unlock Character", 
                 "Unlock and spawn a character to object or position.")]
    [AddComponentMenu("")]
    public class UnlockCharacter : Command
    {
        [Tooltip("Character to Unlock")]
        [SerializeField] protected CharacterManager.Characters character;
        [Tooltip("Position to Spawn To")]
        [SerializeField] protected Vector2 movePosition;
        [Tooltip("Object to Move To")]
        [SerializeField] protected string moveObjectName;
        
        public override void OnEnter()
        {
            // A found object's position overwrites movePosition on the command. A missing object
            // only logs, and the spawn still happens at the stored position.
            if (!string.IsNullOrEmpty(moveObjectName)) {
                GameObject moveObject = GameObject.Find(moveObjectName);
                if (moveObject != null) {
                    movePosition = moveObject.transform.position;
                } else {
                    Debug.LogError("Error: Could not find move to object. " + moveObjectName);
                }
            }

            // The unlock is saved and the spawn handed to the character manager. The dialog
            // continues at once, without waiting for the spawn.
            GM.SG.UnlockCharacter(character);
            GM.C.DialogSpawnCharacter(character, movePosition);
            Continue();
        }

        public override string GetSummary()
        {
            // The summary shows the object name when one is set, otherwise the stored position.
            if (!string.IsNullOrEmpty(moveObjectName)) {
                return character.ToString() + " unlock and spawn at " + moveObjectName;
            } else {
                return character.ToString() + " unlock and spawn at " + movePosition;
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
