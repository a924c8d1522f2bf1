// Stand-in for the engine's Input: the host or a test sets the mouse, its buttons, the wheel, axes and touches between
// frames; a button's Down/Up and the mouse axes are the change since the previous frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly bool[] s_Held = new bool[3], s_Before = new bool[3];
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static Vector3 s_MouseBefore;
        static Touch[] s_Touches = new Touch[0];

        /// <summary>A frame ends after LateUpdate: what is held then is the next frame's "before".</summary>
        static Input() { EngineLoop.onRender += () => { Array.Copy(s_Held, s_Before, 3); s_MouseBefore = mousePosition; mouseScrollDelta = Vector2.zero; }; }

        public static Vector3 mousePosition { get; set; }
        /// <summary>The wheel's move this frame (y: one notch is 1); cleared at the frame's end.</summary>
        public static Vector2 mouseScrollDelta { get; set; }
        public static void SetMouseButton(int button, bool held) => s_Held[button] = held;
        public static bool GetMouseButton(int button) => s_Held[button];
        public static bool GetMouseButtonDown(int button) => s_Held[button] && !s_Before[button];
        public static bool GetMouseButtonUp(int button) => !s_Held[button] && s_Before[button];

        public static float GetAxis(string axisName)
        {
            if (s_Axes.TryGetValue(axisName, out var v)) return v;
            switch (axisName)
            {
                case "Mouse X": return (mousePosition.x - s_MouseBefore.x) * 0.1f;
                case "Mouse Y": return (mousePosition.y - s_MouseBefore.y) * 0.1f;
                case "Mouse ScrollWheel": return mouseScrollDelta.y * 0.1f;
                default: return 0f;
            }
        }

        public static Touch[] touches { get => (Touch[])s_Touches.Clone(); set => s_Touches = value ?? new Touch[0]; }
        public static int touchCount => s_Touches.Length;
        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= s_Touches.Length) throw new ArgumentException("Index out of bounds.");
            return s_Touches[index];
        }
    }
}
