// Stand-in for the game engine's (UnityEngine.UI) Graphic, Image and Text: colour, sprite and text held as plain state; nothing is drawn.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public Sprite sprite { get; set; }

        // Sprites carry no pixel size here, so the size stays as it is.
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public virtual string text { get; set; } = string.Empty;
    }
}
