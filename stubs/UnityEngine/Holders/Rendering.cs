// Stand-in for the game engine's (UnityEngine) Renderer, Sprite, Texture2D and Canvas: plain state, nothing is drawn.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
    }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public sealed class Canvas : Behaviour { }
}
