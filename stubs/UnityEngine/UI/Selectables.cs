// Stand-in for the game engine's (UnityEngine.UI) Selectable and Button: a button's onClick invokes its listeners (the host's `click NAME` calls onClick.Invoke()).
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public enum Transition { None, ColorTint, SpriteSwap, Animation }

        public Transition transition { get; set; } = Transition.ColorTint;

        public virtual void OnPointerDown(PointerEventData eventData) { }

        public virtual void OnPointerUp(PointerEventData eventData) { }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get
            {
                // A clone made by Instantiate shares the original's event object: it gets its own copy of the listeners.
                if (!ReferenceEquals(m_OnClick.owner, this))
                {
                    if (m_OnClick.owner != null) { var e = new ButtonClickedEvent(); e.CopyListeners(m_OnClick); m_OnClick = e; }
                    m_OnClick.owner = this;
                }
                return m_OnClick;
            }
        }
    }
}
