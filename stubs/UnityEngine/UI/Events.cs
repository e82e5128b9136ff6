// Stand-in for the game engine's (UnityEngine.Events) UnityEvent and UnityAction: listeners are invoked in the order added.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        internal object owner;

        internal void CopyListeners(UnityEvent from) { listeners.AddRange(from.listeners); }

        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (var call in listeners.ToArray()) call();
        }
    }
}
