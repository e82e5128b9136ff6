// Stand-in for the game engine's (UnityEngine.EventSystems) event system: pointer data and handler interfaces; UI raycasts hit the active graphics whose rect (sizeDelta about the position, in screen pixels as on an overlay canvas) holds the point.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }

        void OnEnable() { current = this; }

        void OnDisable() { if (current == this) current = null; }

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var g in FindObjectsOfType<UI.Graphic>())
            {
                Vector2 d = eventData.position - (Vector2)g.transform.position, half = g.rectTransform.sizeDelta / 2f;
                if (Mathf.Abs(d.x) < half.x && Mathf.Abs(d.y) < half.y) raycastResults.Add(new RaycastResult());
            }
        }
    }

    public class PointerEventData
    {
        public Vector2 position { get; set; }

        public PointerEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult { }

    public interface IPointerClickHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}
