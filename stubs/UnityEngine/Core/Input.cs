// Stands in for Unity's UnityEngine.Input. Nothing reads a device: the host presses keys and mouse
// buttons for one frame and sets the touches through the Press*/SetTouches calls below.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0,
        Escape = 27
    }

    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Stationary = 2,
        Ended = 3,
        Canceled = 4
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> sPendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> sKeysDown = new HashSet<KeyCode>();
        static readonly HashSet<int> sPendingButtons = new HashSet<int>();
        static readonly HashSet<int> sButtonsDown = new HashSet<int>();
        static Touch[] sTouches = new Touch[0];

        public static bool multiTouchEnabled { get; set; } = true;

        public static Vector3 mousePosition { get; private set; }

        public static Touch[] touches { get { return (Touch[])sTouches.Clone(); } }

        public static int touchCount { get { return sTouches.Length; } }

        public static bool GetKeyDown(KeyCode key) { return sKeysDown.Contains(key); }

        public static bool GetMouseButtonDown(int button) { return sButtonsDown.Contains(button); }

        // ---- Host side ----

        /// <summary>The key reads as pressed (GetKeyDown) during the next frame only.</summary>
        public static void PressKey(KeyCode key) { sPendingKeys.Add(key); }

        /// <summary>The mouse button reads as pressed during the next frame only, at that position.</summary>
        public static void PressMouseButton(int button, Vector3 position)
        {
            sPendingButtons.Add(button);
            mousePosition = position;
        }

        /// <summary>The touches on the screen from now on (none to lift every finger).</summary>
        public static void SetTouches(params Touch[] touches) { sTouches = touches ?? new Touch[0]; }

        internal static void BeginFrame()
        {
            sKeysDown.UnionWith(sPendingKeys);
            sPendingKeys.Clear();
            sButtonsDown.UnionWith(sPendingButtons);
            sPendingButtons.Clear();
        }

        internal static void EndFrame()
        {
            sKeysDown.Clear();
            sButtonsDown.Clear();
        }

        internal static void Reset()
        {
            sPendingKeys.Clear();
            sKeysDown.Clear();
            sPendingButtons.Clear();
            sButtonsDown.Clear();
            sTouches = new Touch[0];
            mousePosition = Vector3.zero;
            multiTouchEnabled = true;
        }
    }
}
