// Stand-in for Unity UI: EventSystem (the current one, a selection that nothing reads, whether a pointer is on the UI).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static EventSystem s_current;
        /// <summary>Pointers pressed on a UI object by PointerInput and not yet released.</summary>
        internal readonly HashSet<int> m_pressedPointers = new HashSet<int>();

        /// <summary>The enabled event system; as in a Unity scene with a canvas, one is there when the UI needs it.</summary>
        public static EventSystem current
        {
            get
            {
                if (s_current == null) s_current = new GameObject("EventSystem").AddComponent<EventSystem>();
                return s_current;
            }
        }

        public void SetSelectedGameObject(GameObject selected) { }

        /// <summary>UI objects are reached only through PointerInput, so a pointer is on the UI while PointerInput
        /// holds it down there; touches and the mouse from Input are on the world.</summary>
        public bool IsPointerOverGameObject(int pointerId) { return m_pressedPointers.Contains(pointerId); }

        protected virtual void OnEnable() { s_current = this; }
        protected virtual void OnDisable() { if (s_current == this) s_current = null; }
    }
}
