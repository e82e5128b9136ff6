using System;

namespace ZE
{
	/// <summary>
	/// Grid size of a zone and the world size of one cell.
	/// </summary>
	[Serializable]
	public class ZoneLayout {
		public int nodesX;
		public int nodesY;
		public float nodeWidth;
		public float nodeHeight;
	}

	/// <summary>
	/// The zone grid: nodes are stored row by row, x first (index x + y * nodesX).
	/// </summary>
	[Serializable]
	public class Zone {
		public ZoneLayout layout;
		public Node[] nodes;

		public Node this[int x, int y] {
			get { return nodes[x + y * layout.nodesX]; }
		}
	}
}
