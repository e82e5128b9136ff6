/*
 * Saved-game command that writes a boolean to a Fungus variable and to the event with the same key
 * in GM.SG. Events whose key starts with "Glyph" also call GM.B.BookShakeCheck.
 */
using UnityEngine;
using Fungus;

// Store event state in SaveGame

namespace Fungus
{
	[CommandInfo("SaveGame",
	             "Set Event State",
	             "Set the state of an event in SaveGame.")]
	[AddComponentMenu("")]
	public class SetEventState : Command
	{
		[Tooltip("Variable of the Event to save")]
		[VariableProperty(typeof(BooleanVariable))]
		[SerializeField] protected BooleanVariable saveEventVar;

		[Tooltip("State of the event")]
		[SerializeField] protected bool eventOccured = true;

		public override void OnEnter()
		{
			if (saveEventVar == null) {
				Continue();
				return;
			}

			saveEventVar.Value = eventOccured;

			var saveId = saveEventVar.Key;
			GM.SG.SetEvent(saveId, eventOccured);

			// The Glyph check runs after SetEvent, so the new state is already saved when
			// BookShakeCheck is called.
			if (saveId.StartsWith("Glyph")) {
				GM.B.BookShakeCheck();
			}

			Continue();
		}
		
		public override string GetSummary()
		{
			if (saveEventVar == null) {
				return "Error: No event variable selected";
			}

			return saveEventVar.Key + ": " + eventOccured;
		}
		
		public override bool HasReference(Variable variable)
		{
			return variable == saveEventVar;
		}

		public override Color GetButtonColor()
		{
			return new Color32(220, 220, 220, 255);
		}
	}
}
