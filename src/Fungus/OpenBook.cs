/*
 * Cutscene command that either plays the book show or hide effect during the dialog through
 * ZoneUI.I, or tells GM.D to open the book once the dialog finishes.
 */
using UnityEngine;
using Fungus;

namespace Fungus
{
    [CommandInfo("Cutscene", 
                 "Open Book", 
                 "Open book after the dialog completes.")]
    [AddComponentMenu("")]
    public class OpenBook : Command
    {
        [Tooltip("Open book during dialog?")]
        [SerializeField] protected bool inDialog;
        [Tooltip("For in-dialog, show or hide?")]
        [SerializeField] protected bool inDialogShowHide;

        public override void OnEnter()
        {
            // In dialog mode, a true inDialogShowHide shows the book and false hides it. Otherwise
            // the flag is ignored and only the open-on-finish request is set. This command only
            // ever sets that request to true.
            if (inDialog) {
                ZoneUI.I.BookEffect(inDialogShowHide);
            } else {
                GM.D.openBookOnFinished = true;
            }
            Continue();
        }

        public override string GetSummary()
        {
            if (inDialog) {
                return "Show Book UI in dialog. " + (inDialogShowHide ? "Show" : "Hide");
            } else {
                return "Show Book UI.";
            }
        }

        public override Color GetButtonColor()
        {
            return new Color32(220, 220, 220, 255);
        }
    }
}
