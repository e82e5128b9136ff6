/*
 * Saved-game command that reads an event flag from GM.SG by id and stores it in a chosen Fungus
 * boolean variable, so later commands can branch on it.
 */
using UnityEngine;
using Fungus;

// Load event state from SaveGame

namespace Fungus
{
	[CommandInfo("SaveGame",
	             "Load Event State",
	             "Reads event state from SaveGame and stores the contents in a boolean variable")]
	public class LoadEventState : Command
	{
		[Tooltip("Event ID to read into the boolean variable")]
	    [SerializeField] protected string saveEventId;

	    [Tooltip("Boolean variable to store the event state in")]
	    [VariableProperty(typeof(BooleanVariable))]
	    [SerializeField] protected BooleanVariable booleanVariable;

		public override void OnEnter()
		{
			// An empty id or an unset variable leaves the variable unchanged and continues.
			// Nothing is logged at runtime; only the editor summary reports it.
			if (saveEventId == string.Empty || booleanVariable == null) {
				Continue();
	            return;
	        }

			booleanVariable.Value = GM.SG.GetEvent(saveEventId);

			Continue();
		}
		
		public override string GetSummary()
		{
			if (booleanVariable == null) {
	            return "Error: Variable not selected";
	        }

	        if (saveEventId == string.Empty) {
	        	return "Error: No event ID specified";
	        }

	        // Shows the event id and the target variable's key, as in "MetKing -> metKing".
	        return saveEventId + " -> " + booleanVariable.Key;
		}
		
		public override bool HasReference(Variable variable)
		{
			return variable == booleanVariable;
		}

		public override Color GetButtonColor()
		{
			return new Color32(253, 253, 150, 255);
		}
	}
}
