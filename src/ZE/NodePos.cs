using System;

namespace ZE
{
	/// <summary>
	/// Grid coordinates of one zone cell; two positions are equal when x and y match.
	/// </summary>
	[Serializable]
	public struct NodePos {
		public int x;
		public int y;

		public static bool operator ==(NodePos a, NodePos b) {
			return a.x == b.x && a.y == b.y;
		}

		public static bool operator !=(NodePos a, NodePos b) {
			return !(a == b);
		}

		public override bool Equals(object obj) {
			return obj is NodePos && this == (NodePos)obj;
		}

		public override int GetHashCode() {
			return x * 397 ^ y;
		}
	}
}
