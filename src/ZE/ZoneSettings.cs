using UnityEngine;

namespace ZE
{
	/// <summary>
	/// Sits in each zone scene and hands ZoneManager the zone grid, its drops and its reflection tint.
	/// </summary>
	public class ZoneSettings : MonoBehaviour {
		public Zone zone;
		public GameObject[] zoneDrops;
		public Color zoneReflectionColor;
	}
}
