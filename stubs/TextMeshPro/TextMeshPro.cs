// Stand-in for TextMeshPro (TMPro) text components and font assets: text, font and colour held as plain state; nothing is drawn.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject { }

    public abstract class TMP_Text : Graphic
    {
        public virtual string text { get; set; } = string.Empty;
        public TMP_FontAsset font { get; set; }
        public bool richText { get; set; } = true;
    }

    public class TextMeshProUGUI : TMP_Text { }
}
