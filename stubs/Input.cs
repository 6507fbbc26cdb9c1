// Stands in for UnityEngine.Input: named buttons, axes, keys, the mouse and touches, all set by the
// host (Host.PressButton, HoldButton, SetAxis, SetKey, SetMouse, SetTouches); down flags last a frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        UpArrow, DownArrow
    }

    public enum TouchPhase { Began, Moved, Ended }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    public static class Input
    {
        internal static readonly HashSet<string> held = new HashSet<string>();
        internal static readonly HashSet<string> pressed = new HashSet<string>();
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        internal static Touch[] nextTouches = new Touch[0];
        static HashSet<string> now = new HashSet<string>(), before = new HashSet<string>();
        static Touch[] current = new Touch[0];

        internal static void Clear()
        {
            held.Clear(); pressed.Clear(); axes.Clear(); now.Clear(); before.Clear();
            nextTouches = current = new Touch[0];
            mousePosition = Vector3.zero;
        }

        // Presses made since the last frame count as held for this one frame.
        internal static void BeginFrame()
        {
            before = now;
            now = new HashSet<string>(held);
            now.UnionWith(pressed);
            pressed.Clear();
            current = nextTouches;
            nextTouches = new Touch[0];
        }

        static bool Down(string n) { return now.Contains(n) && !before.Contains(n); }

        public static bool GetButton(string buttonName) { return now.Contains(buttonName); }
        public static bool GetButtonDown(string buttonName) { return Down(buttonName); }
        /// <summary>
        /// An axis that was never set gives 0 here, where Unity throws for an axis that is not in
        /// its input settings. Unity also smooths GetAxis but not GetAxisRaw, while here both give
        /// the same value.
        /// </summary>
        public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out float v) ? v : 0f; }
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }
        public static bool GetKey(KeyCode key) { return now.Contains("key:" + key); }
        public static bool GetMouseButtonDown(int button) { return Down("mouse" + button); }
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
    }
}
