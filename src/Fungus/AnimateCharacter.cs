/*
 * A Fungus command that looks up one character and, if that character is active and enabled,
 * changes its skin and animation when they are given and always sets its flip. It then hands
 * control back to the flowchart. GetSummary and GetButtonColor set how the command appears in the
 * editor.
 */
using UnityEngine;

namespace Fungus
{

    [CommandInfo("Cutscene", 
                 "Animate Character", 
                 "Animate or flip a character.")]
    [AddComponentMenu("")]
    public class AnimateCharacter : Command
    {
        [Tooltip("Character to Animate")]
        [SerializeField] protected CharacterManager.Characters character;

        [Tooltip("Animation Name")]
        [SerializeField] protected string animName;

        [Tooltip("Skin Name")]
        [SerializeField] protected string skinName;

        [Tooltip("Flip X")]
        [SerializeField] protected bool flipX;

        public override void OnEnter()
        {
            CharacterEntity entity = GM.C.Get(character);
            if (entity != null && entity.isActiveAndEnabled) {
                // An empty skin or animation name leaves that part unchanged, so the command can
                // be used only to flip.
                if (!string.IsNullOrEmpty(skinName)) {
                    entity.SetSkin(skinName);
                }
                if (!string.IsNullOrEmpty(animName)) {
                    entity.PlayAnim(animName);
                }
                entity.Flip(flipX);
            }
            else {
                Debug.LogError("Error: Could not find character to animate. " + character);
            }

            // Continue runs even when the lookup fails, so a missing character logs an error but
            // does not stall the block.
            Continue();
        }
        
        public override string GetSummary()
        {
            string str = character.ToString();
            if (!string.IsNullOrEmpty(animName)) {
                str += " anim " + animName;
            }
            if (!string.IsNullOrEmpty(skinName)) {
                str += " skin " + skinName;
            }
            str += " flip=" + flipX;

            return str;
        }
        
        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }

}
