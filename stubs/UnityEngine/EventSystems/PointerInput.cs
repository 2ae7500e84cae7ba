// Stand-in for Unity UI: the pointer part of the event system, called by the host. A click sends pointer down, up
// and click to the handlers on the object, each bubbling up to the nearest parent that handles it, as Unity does.
using System;

namespace UnityEngine.EventSystems
{
    public static class PointerInput
    {
        /// <summary>The mouse's left button, the pointer id Unity gives it.</summary>
        public const int mousePointerId = -1;

        /// <summary>Pointer down, up and click on go; false when no handler took any of them.</summary>
        public static bool click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            EventSystem es = EventSystem.current;
            var data = new PointerEventData(es) { pointerId = mousePointerId };
            es.m_pressedPointers.Add(mousePointerId);
            try
            {
                // The press goes to the down handler; with none, to the click handler, which may then take the click.
                GameObject pressed = handlerOf<IPointerDownHandler>(go);
                bool handled = execute<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
                if (pressed == null) pressed = handlerOf<IPointerClickHandler>(go);
                if (pressed == null) return false;
                data.pointerPress = pressed;
                handled |= execute<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
                if (handlerOf<IPointerClickHandler>(go) == pressed) handled |= execute<IPointerClickHandler>(pressed, h => h.OnPointerClick(data));
                return handled;
            }
            finally
            {
                es.m_pressedPointers.Remove(mousePointerId);
            }
        }

        /// <summary>go itself takes a pointer down, up or click (an interactable button or toggle, an event trigger...).</summary>
        public static bool isClickable(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (!receives(c) || !(c is IPointerDownHandler || c is IPointerUpHandler || c is IPointerClickHandler)) continue;
                if (!(c is UI.Selectable s) || s.IsInteractable()) return true;
            }
            return false;
        }

        private static bool receives(Component c) { return !(c is Behaviour b) || b.isActiveAndEnabled; }

        /// <summary>go or its nearest parent with an active, enabled T.</summary>
        private static GameObject handlerOf<T>(GameObject go) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                foreach (Component c in t.gameObject.GetComponents<Component>())
                    if (c is T && receives(c)) return t.gameObject;
            }
            return null;
        }

        private static bool execute<T>(GameObject go, Action<T> call) where T : class
        {
            if (go == null) return false;
            bool any = false;
            foreach (Component c in go.GetComponents<Component>())
            {
                if (c is T h && receives(c)) { call(h); any = true; }
            }
            return any;
        }
    }
}
