/*
 * Saved-game command that adds an amount to a Fungus integer variable and to the saved item count
 * under the same key in GM.SG. Keys that start with "Sigil" also trigger a sigil check, and the
 * key is stored in GM.D.showItem.
 */
using UnityEngine;
using Fungus;

// Increment item count in SaveGame

namespace Fungus
{
	[CommandInfo("SaveGame",
	             "Inc Item Count",
	             "Increment the count of an item in SaveGame.")]
	[AddComponentMenu("")]
	public class IncrementItemCount : Command
	{
		[Tooltip("Variable of the Item to increment")]
		[VariableProperty(typeof(IntegerVariable))]
		[SerializeField] protected IntegerVariable saveItemVar;

		[Tooltip("Amount to increment item count by")]
		[SerializeField] protected int incAmount;

		public override void OnEnter()
		{
			if (saveItemVar == null) {
				Continue();
				return;
			}

			// Both stores get the same amount added rather than a copied total, so they stay equal
			// only if they started equal. For example, variable 2, saved 2 and amount 3 give 5 in
			// both.
			saveItemVar.Value += incAmount;
			GM.SG.IncItem(saveItemVar.Key, incAmount);

			// StartsWith is case-sensitive, so a key like "sigilA" does not trigger the sigil
			// path.
			if (saveItemVar.Key.StartsWith("Sigil")) {
				GM.SG.CheckSigils(saveItemVar.Key);
				GM.D.showItem = saveItemVar.Key;
			}

			Continue();
		}
		
		public override string GetSummary()
		{
			if (saveItemVar == null) {
				return "Error: No item variable selected";
			}

			return saveItemVar.Key + " += " + incAmount;
		}
		
		/// <summary>
		/// Tells Fungus that this command uses the selected variable.
		/// </summary>
		public override bool HasReference(Variable variable)
		{
			return variable == saveItemVar;
		}

		public override Color GetButtonColor()
		{
			return new Color32(220, 220, 220, 255);
		}
	}
}
