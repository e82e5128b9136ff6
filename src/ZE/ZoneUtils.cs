using UnityEngine;

namespace ZE
{
	public static class ZoneUtils {
		/// <summary>
		/// Margin inside each edge of a room: Steven must come this close to an edge to move on.
		/// </summary>
		public static readonly Vector2 nodeTransitionBorder = new Vector2(0.5f, 0.5f);
	}
}
