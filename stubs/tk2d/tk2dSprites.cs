// Stand-in for 2D Toolkit's sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite): hold colour, flip, order and size; nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour {
	public Color color { get; set; } = Color.white;
	public bool FlipX { get; set; }
	public int SortingOrder { get; set; }
	public bool SetSprite(string spriteName) { return true; }
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite {
	public Vector2 dimensions { get; set; }
}
