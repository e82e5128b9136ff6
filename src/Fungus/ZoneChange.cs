/*
 * Fungus cutscene command that stores the target zone, entrance and teleport flag in static fields
 * of ZoneManager and CharacterManager, sets GM.D.zoneSwitchOnFinished and then continues the flow
 * at once. It performs no switch itself and only records the request. GetSummary and
 * GetButtonColor only shape how the command appears in the editor.
 */
using UnityEngine;

namespace Fungus
{
	[CommandInfo("Cutscene", 
	             "Zone Change", 
	             "Switch to a Zone at specified entrance.")]
	[AddComponentMenu("")]
	public class ZoneChange : Command 
	{
		[Tooltip("Zone to Change To")]
		[SerializeField] protected string zoneName;

		[Tooltip("Zone Entrance to Spawn At")]
		[SerializeField] protected string zoneEntranceName;

		[Tooltip("Teleport")]
		[SerializeField] protected bool teleport;

		public override void OnEnter ()
		{
			ZoneManager.nextZone = zoneName;
			ZoneManager.nextZoneEntrance = zoneEntranceName;
			CharacterManager.teleport = teleport;
			GM.D.zoneSwitchOnFinished = true;

			Continue ();
		}

		public override string GetSummary ()
		{
			// The summary leaves out the entrance part when no entrance name is set.
			if (!string.IsNullOrEmpty (zoneEntranceName))
				return "Switch to Zone " + zoneName + " at " +
					zoneEntranceName + (teleport ? " and teleport" : string.Empty);
			else
				return "Switch to Zone " + zoneName + (teleport ? " and teleport" : string.Empty);
		}

		public override Color GetButtonColor ()
		{
			return new Color32(220, 220, 220, 255);
		}
	}
}
