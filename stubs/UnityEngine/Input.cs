// Stand-in for Unity: Time (fixed step set by the host), Input (answers what the host fed this frame) and the GUI event.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return StandIn.frameTime * timeScale; } }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        /// <summary>
        /// Counts only the steps the host feeds, like unscaledTime; Unity's value is wall-clock
        /// time that keeps running between frames.
        /// </summary>
        public static float realtimeSinceStartup { get { return unscaledTime; } }
        public static int frameCount { get; private set; }

        internal static void advance(float step)
        {
            time += step * timeScale;
            unscaledTime += step;
            frameCount++;
        }
        internal static void reset() { time = 0f; unscaledTime = 0f; frameCount = 0; timeScale = 1f; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public enum EventType { Repaint }

    // The GUI event of the stand-in's one OnGUI pass a frame, which is the repaint.
    public class Event
    {
        /// <summary>
        /// Never null and always Repaint here; in Unity, Event.current is null outside OnGUI, and
        /// its type also takes Layout, input and other values.
        /// </summary>
        public static Event current { get; } = new Event();
        public EventType type { get { return EventType.Repaint; } }
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_down = new HashSet<KeyCode>(), s_held = new HashSet<KeyCode>(), s_up = new HashSet<KeyCode>();
        static readonly List<Touch> s_touches = new List<Touch>();

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKey(KeyCode k) { return s_held.Contains(k); }
        public static bool GetKeyDown(KeyCode k) { return s_down.Contains(k); }
        public static bool GetKeyUp(KeyCode k) { return s_up.Contains(k); }
        public static bool GetMouseButtonDown(int b) { return GetKeyDown(KeyCode.Mouse0 + b); }
        // The default input manager's virtual buttons that the host can press.
        public static bool GetButtonDown(string button) { return button == "Cancel" ? GetKeyDown(KeyCode.Escape) : button == "Submit" ? GetKeyDown(KeyCode.Return) : false; }

        public static int touchCount { get { return s_touches.Count; } }
        public static Touch GetTouch(int index) { return s_touches[index]; }

        // Host feed: a key goes down for the next frame and comes up the frame after.
        internal static void press(KeyCode k) { s_down.Add(k); s_held.Add(k); }
        internal static void touchAt(Vector2 pos)
        {
            mousePosition = pos;
            press(KeyCode.Mouse0);
            s_touches.Clear();
            s_touches.Add(new Touch { fingerId = 0, position = pos, phase = TouchPhase.Began, tapCount = 1 });
        }
        internal static void advance()
        {
            s_up.Clear();
            s_up.UnionWith(s_held);
            s_held.Clear();
            s_down.Clear();
            for (int i = s_touches.Count - 1; i >= 0; i--)
            {
                Touch t = s_touches[i];
                if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_touches.RemoveAt(i);
                else { t.phase = TouchPhase.Ended; s_touches[i] = t; }
            }
        }
        internal static void reset() { s_down.Clear(); s_held.Clear(); s_up.Clear(); s_touches.Clear(); mousePosition = Vector3.zero; }
    }
}
