/*
 * Saved-game command that refreshes the boolean and integer variables of the flowchart that owns
 * it from GM.SG. Each variable's key is used as the event id or the item id.
 */
using UnityEngine;
using Fungus;

// Reads SaveGame events and items and fills in event + items count for matching variables

namespace Fungus
{
	[CommandInfo("SaveGame",
	             "Load SaveGame into Variables",
	             "Load events data into any present boolean variables and item counts into any present integer variables.")]
	public class LoadSaveGameVariables : Command
	{
		public override void OnEnter()
		{
			var flowchart = GetFlowchart();
			// Boolean variables get event state and integer variables get item counts. Other
			// variable types are skipped. A key is used as is, so a variable gets saved data only
			// when its key is the saved id.
			foreach (Variable v in flowchart.Variables) {
				BooleanVariable bv = v as BooleanVariable;
				if (bv != null) {
					bv.Value = GM.SG.GetEvent(v.Key);
					continue;
				}
				IntegerVariable iv = v as IntegerVariable;
				if (iv != null) {
					iv.Value = GM.SG.GetItem(v.Key);
					continue;
				}
			}

			Continue();
		}
		
		public override string GetSummary()
		{
			return "Load SaveGame into Variables";
		}
		
		public override Color GetButtonColor()
		{
			return new Color32(253, 253, 150, 255);
		}
	}
}
