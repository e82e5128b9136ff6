/*
 * Saved-game command that copies an item's count from GM.SG, looked up by id, into a chosen Fungus
 * integer variable.
 */
using UnityEngine;
using Fungus;

// Load item count from SaveGame

namespace Fungus
{
	[CommandInfo("SaveGame",
	             "Load Item Count",
	             "Reads item count from SaveGame and stores the contents in a variable")]
	public class LoadItemCount : Command
	{
		[Tooltip("Item ID to read into the boolean variable")]
	    [SerializeField] protected string saveItemId;

	    [Tooltip("Integer variable to store the item count in")]
	    [VariableProperty(typeof(IntegerVariable))]
	    [SerializeField] protected IntegerVariable integerVariable;

		public override void OnEnter()
		{
			// An empty id or an unset variable leaves the variable unchanged and continues. Only
			// the editor summary reports the problem.
			if (saveItemId == string.Empty || integerVariable == null) {
				Continue();
	            return;
	        }

	    	integerVariable.Value = GM.SG.GetItem(saveItemId);

			Continue();
		}
		
		public override string GetSummary()
		{
			if (integerVariable == null) {
	            return "Error: Variable not selected";
	        }

	        if (saveItemId == string.Empty) {
	        	return "Error: No item ID specified";
	        }

	        // Shows the item id and the target variable's key, as in "Key -> keyCount".
	        return saveItemId + " -> " + integerVariable.Key;
		}
		
		public override bool HasReference(Variable variable)
		{
			return variable == integerVariable;
		}

		public override Color GetButtonColor()
		{
			return new Color32(253, 253, 150, 255);
		}
	}
}
