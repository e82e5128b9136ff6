// Stand-in for Vectrosity's VectorLine: a line keeps its points and settings; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous }
	public enum Joins { None, Weld }
	public enum EndCap { Back, Both }

	public class VectorLine {
		public string name;
		public List<Vector3> points3;
		public Color color = Color.white;
		public Joins joins;
		public string endCap;
		public bool continuousTexture;
		public float textureScale;
		public int layer;
		public bool active = true;
		public bool isAutoDrawing { get; private set; }

		/// <summary>
		/// Width and line type are dropped here, while Vectrosity keeps them on the line.
		/// </summary>
		public VectorLine(string name, List<Vector3> points, float width, LineType lineType) {
			this.name = name; points3 = points;
		}

		public void Draw3D() { }
		public void Draw3DAuto() { isAutoDrawing = true; }
		public void StopDrawing3DAuto() { isAutoDrawing = false; }

		// End caps are art only.
		public static void SetEndCap(string name, EndCap capType, float offset, params Texture2D[] textures) { }
		public static void RemoveEndCap(string name) { }

		public static void Destroy(ref VectorLine line) {
			if (line != null) line.isAutoDrawing = false;
			line = null;
		}
	}
}
