/*
 * Cutscene command that tells GM.D to show the items UI once the dialog finishes and then
 * continues at once. It shows nothing itself.
 */
using UnityEngine;
using Fungus;

// Open items UI to the player on dialog finish

namespace Fungus
{
	[CommandInfo("Cutscene",
	             "Show Items",
	             "Show the player's items after the dialog completes.")]
	[AddComponentMenu("")]
	public class ShowItems : Command
	{

		public override void OnEnter()
		{
			GM.D.showItemsOnFinished = true;
			Continue();
		}
		
		public override string GetSummary()
		{
			return "Show Items UI after dialog";
		}
		
		public override Color GetButtonColor()
		{
			return new Color32(220, 220, 220, 255);
		}
	}
}
