// Stand-in for the Unity engine's Input (mouse and touches), fed by the host.
using System;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public int tapCount { get; set; }
    }

    public static class Input
    {
        static bool held, pressed, released, down, up;
        static Vector3 mouse;
        static Touch[] current = new Touch[0];

        public static void SetMouse(bool isHeld, Vector2 position)
        {
            mouse = position;
            if (isHeld && !held) pressed = true;
            if (!isHeld && held) released = true;
            held = isHeld;
        }

        public static void SetTouches(params Touch[] touches)
        {
            current = (Touch[])(touches ?? new Touch[0]).Clone();
            if (current.Length > 0) SetMouse(true, current[0].position);
            else SetMouse(false, mouse);
        }

        internal static void BeginFrame()
        {
            down = pressed; up = released;
            pressed = released = false;
        }

        internal static void Clear()
        {
            held = pressed = released = down = up = false;
            mouse = Vector3.zero;
            current = new Touch[0];
        }

        public static Vector3 mousePosition => mouse;
        /// <summary>
        /// Only button 0 is tracked in this stub, so right and middle buttons always read false,
        /// unlike Unity, which reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && held;
        public static bool GetMouseButtonDown(int button) => button == 0 && down;
        public static bool GetMouseButtonUp(int button) => button == 0 && up;
        public static int touchCount => current.Length;
        public static Touch GetTouch(int index) => current[index];
        public static Touch[] touches => (Touch[])current.Clone();
    }
}
