// Stand-in for UnityEngine.Input: one pointer (mouse button 0 / finger 0) and keys, fed by the host through Simulate* (a press is "Down" only in the next frame; a simulated key is down for one frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Escape = 27, M = 109, U = 117, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, LeftShift = 304 }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static int s_down = -1, s_up = -1, s_moved = -1;
        static Vector3 s_position;
        static readonly Dictionary<KeyCode, int> s_keys = new Dictionary<KeyCode, int>();

        static int Frame { get { return Time.frameCount; } }
        static bool Held { get { return s_down >= 0 && s_down <= Frame && (s_up < s_down || Frame < s_up); } }

        public static Vector3 mousePosition { get { return s_position; } }
        /// <summary>
        /// Only button 0 is tracked in this stub, so buttons 1 and 2 always read false, unlike
        /// Unity, which also reports the right and middle buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && Held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_down == Frame; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && s_up == Frame && s_up > s_down; }

        public static Touch[] touches
        {
            get
            {
                if (!Held && !GetMouseButtonUp(0)) return new Touch[0];
                var phase = Frame == s_down ? TouchPhase.Began : Frame == s_up ? TouchPhase.Ended : Frame == s_moved ? TouchPhase.Moved : TouchPhase.Stationary;
                return new[] { new Touch { fingerId = 0, position = new Vector2(s_position.x, s_position.y), phase = phase } };
            }
        }
        public static int touchCount { get { return touches.Length; } }

        /// <summary>
        /// In this stub GetKey is true only in the one frame a simulated key lands, the same as
        /// GetKeyDown, whereas in Unity GetKey stays true while the key is held.
        /// </summary>
        public static bool GetKey(KeyCode key) { int f; return s_keys.TryGetValue(key, out f) && Frame == f; }
        public static bool GetKeyDown(KeyCode key) { int f; return s_keys.TryGetValue(key, out f) && Frame == f; }

        public static void SimulatePress(Vector3 screenPosition)
        {
            if (Held || s_down > Frame) s_moved = Frame + 1;
            else s_down = Frame + 1;
            s_position = screenPosition;
        }

        public static void SimulateRelease()
        {
            if (s_down >= 0 && s_up < s_down) s_up = System.Math.Max(Frame + 1, s_down + 1);
        }

        public static void SimulateKey(KeyCode key) { s_keys[key] = Frame + 1; }

        internal static void Reset()
        {
            s_down = s_up = s_moved = -1;
            s_position = default(Vector3);
            s_keys.Clear();
        }
    }
}
