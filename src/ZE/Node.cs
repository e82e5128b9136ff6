using System;
using UnityEngine;

namespace ZE
{
	/// <summary>
	/// One cell of the zone grid. A room spanning several cells is held by its merge parent, the
	/// cell with the lowest x and y, which counts mergeX and mergeY extra cells; the other cells
	/// point at it through mergeParent (an unmerged cell points at itself).
	/// </summary>
	[Serializable]
	public class Node {
		public NodePos pos;
		public bool active;
		public NodePos mergeParent;
		public int mergeX;
		public int mergeY;
		/// <summary>
		/// World rect of this cell alone.
		/// </summary>
		public Rect rect;
		/// <summary>
		/// Holds the room's objects; shown and hidden with the room.
		/// </summary>
		public Transform nodeFolder;
		/// <summary>
		/// Openings of the cell; MapUI draws doors for 0 (top) and 2 (right).
		/// </summary>
		public bool[] exits;
		public bool chest;
		public bool boss;
		public bool exit;

		public bool Merged {
			get { return mergeParent != pos; }
		}

		/// <summary>
		/// World rect of the whole room: this cell grown by the merged cells above and to the right.
		/// </summary>
		public Rect NodeRect {
			get { return new Rect(rect.x, rect.y, rect.width * (mergeX + 1), rect.height * (mergeY + 1)); }
		}
	}
}
