// Stands in for the Unity engine's UnityEngine.Input (touches, mouse, keys) and its Touch and TouchPhase
// types. Nothing is read from a device: the host or a test sets the input for the next frame
// (Host.SetTouches, Host.SetMouse, Host.PressKey).
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// BeginFrame copies the input queued for a frame into place at the frame's start. Touches and
    /// keys are then cleared for the following frame, but the mouse state carries over.
    /// </summary>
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
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        private static Touch[] s_touches = new Touch[0];
        private static Touch[] s_nextTouches = new Touch[0];
        private static Vector3 s_mousePosition;
        private static Vector3 s_nextMousePosition;
        private static bool s_mouseDown;
        private static bool s_wasMouseDown;
        private static bool s_nextMouseDown;
        private static readonly HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_lastKeys = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> s_nextKeys = new HashSet<KeyCode>();

        public static bool multiTouchEnabled { get; set; } = true;

        public static Touch[] touches
        {
            get { return (Touch[])s_touches.Clone(); }
        }

        public static int touchCount
        {
            get { return s_touches.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        public static Vector3 mousePosition
        {
            get { return s_mousePosition; }
        }

        public static Vector2 mouseScrollDelta
        {
            // Always zero in this stub; Unity reports the scroll wheel's movement.
            get { return new Vector2(0f, 0f); }
        }

        public static bool GetMouseButton(int button)
        {
            // Only the left button (0) is ever down here; Unity also reports the right (1) and
            // middle (2) buttons.
            return button == 0 && s_mouseDown;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_mouseDown && !s_wasMouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_mouseDown && s_wasMouseDown;
        }

        public static bool GetKey(KeyCode key)
        {
            return s_keys.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keys.Contains(key) && !s_lastKeys.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !s_keys.Contains(key) && s_lastKeys.Contains(key);
        }

        internal static void SetNextTouches(Touch[] touches)
        {
            s_nextTouches = touches ?? new Touch[0];
        }

        internal static void SetNextMouse(Vector3 position, bool down)
        {
            s_nextMousePosition = position;
            s_nextMouseDown = down;
        }

        internal static void PressNextKey(KeyCode key)
        {
            s_nextKeys.Add(key);
        }

        // Called at the start of each frame: what was set for the next frame becomes the frame's input.
        internal static void BeginFrame()
        {
            s_touches = s_nextTouches;
            s_nextTouches = new Touch[0];
            s_wasMouseDown = s_mouseDown;
            s_mouseDown = s_nextMouseDown;
            s_mousePosition = s_nextMousePosition;
            s_lastKeys.Clear();
            s_lastKeys.UnionWith(s_keys);
            s_keys.Clear();
            s_keys.UnionWith(s_nextKeys);
            s_nextKeys.Clear();
        }

        internal static void Reset()
        {
            s_touches = new Touch[0];
            s_nextTouches = new Touch[0];
            s_mousePosition = new Vector3(0f, 0f, 0f);
            s_nextMousePosition = s_mousePosition;
            s_mouseDown = false;
            s_wasMouseDown = false;
            s_nextMouseDown = false;
            s_keys.Clear();
            s_lastKeys.Clear();
            s_nextKeys.Clear();
        }
    }
}
