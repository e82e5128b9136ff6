// Stand-in for the game engine's (UnityEngine.UI) LayoutElement and VerticalLayoutGroup: sizes held as plain state; nothing is laid out.
namespace UnityEngine.UI
{
    public class LayoutElement : EventSystems.UIBehaviour
    {
        public virtual float minHeight { get; set; } = -1f;
    }

    public class VerticalLayoutGroup : EventSystems.UIBehaviour
    {
        // Sum of the active children's minimum heights: a LayoutElement's minHeight when set, else the child's own height.
        public float minHeight
        {
            get
            {
                float sum = 0f;
                foreach (Transform child in transform)
                {
                    if (!child.gameObject.activeSelf) continue;
                    var le = child.GetComponent<LayoutElement>();
                    if (le != null && le.minHeight >= 0f) sum += le.minHeight;
                    else if (child is RectTransform rt) sum += rt.sizeDelta.y;
                }
                return sum;
            }
        }
    }
}
