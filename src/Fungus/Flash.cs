/*
 * Cutscene command that asks GM.C for a camera flash and continues straight away, so the dialog
 * does not wait for the flash to fade.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Flash", 
                 "Show a white flash that fades out.")]
    [AddComponentMenu("")]
    public class Flash : Command
    {
        public override void OnEnter()
        {
            GM.C.CamFlash();

            Continue();
        }

        public override string GetSummary()
        {
            return "Show a white flash.";
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
