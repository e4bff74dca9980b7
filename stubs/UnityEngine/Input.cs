// Stands in for UnityEngine.Input: touches, mouse and keys that the host sets for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    // The host sets input that the next EngineLoop.Step sees; it is cleared after that Step:
    //   Input.SimulateTouches(params Touch[] pTouches): touchCount/GetTouch/touches in the next frame
    //     (give each touch its phase: Began, Moved ... Ended, one call per frame of the gesture);
    //     unless SimulateMouse is also called, the first touch drives the mouse as on a device.
    //   Input.SimulateMouse(Vector3 pPosition, bool pDown): mousePosition and button 0 held in the
    //     next frame; GetMouseButtonDown(0) when it was up the frame before, GetMouseButtonUp(0) in
    //     the first frame without it. The position stays after the frame.
    //   Input.SimulateKeyDown(KeyCode pKey): the key is held in the next frame (GetKeyDown, GetKey,
    //     anyKeyDown) and released in the frame after (GetKeyUp).
    public static class Input
    {
        static Touch[] s_PendingTouches = new Touch[0];
        static Touch[] s_Touches = new Touch[0];
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
        static HashSet<KeyCode> s_HeldBefore = new HashSet<KeyCode>();
        static Vector3 s_PendingMouse;
        static bool s_PendingMouseDown;
        static bool s_MouseSimulated;
        static Vector3 s_MousePosition;

        public static void SimulateTouches(params Touch[] pTouches) { s_PendingTouches = pTouches ?? new Touch[0]; }

        public static void SimulateMouse(Vector3 pPosition, bool pDown)
        {
            s_PendingMouse = pPosition;
            s_PendingMouseDown = pDown;
            s_MouseSimulated = true;
        }

        public static void SimulateKeyDown(KeyCode pKey) { s_PendingKeys.Add(pKey); }

        internal static void BeginFrame()
        {
            s_Touches = s_PendingTouches;
            s_HeldBefore = s_Held;
            s_Held = new HashSet<KeyCode>(s_PendingKeys);
            if (!s_MouseSimulated && simulateMouseWithTouches && s_Touches.Length > 0)
            {
                // As on a device: the first touch drives the mouse.
                s_PendingMouse = s_Touches[0].position;
                s_PendingMouseDown = s_Touches[0].phase != TouchPhase.Ended && s_Touches[0].phase != TouchPhase.Canceled;
            }
            if (s_PendingMouseDown)
                s_Held.Add(KeyCode.Mouse0);
            s_MousePosition = s_PendingMouse;
        }

        internal static void EndFrame()
        {
            s_PendingTouches = new Touch[0];
            s_PendingKeys.Clear();
            s_PendingMouseDown = false;
            s_MouseSimulated = false;
        }

        internal static void Reset()
        {
            EndFrame();
            s_Touches = new Touch[0];
            s_Held = new HashSet<KeyCode>();
            s_HeldBefore = new HashSet<KeyCode>();
            s_PendingMouse = s_MousePosition = Vector3.zero;
            multiTouchEnabled = true;
            simulateMouseWithTouches = true;
        }

        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static int touchCount { get { return s_Touches.Length; } }
        public static Touch[] touches { get { return (Touch[])s_Touches.Clone(); } }
        public static Touch GetTouch(int index) { return s_Touches[index]; }

        public static Vector3 mousePosition { get { return s_MousePosition; } }

        static KeyCode MouseKey(int pButton) { return KeyCode.Mouse0 + pButton; }
        public static bool GetMouseButton(int button) { return GetKey(MouseKey(button)); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(MouseKey(button)); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(MouseKey(button)); }

        public static bool GetKey(KeyCode key) { return s_Held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return s_Held.Contains(key) && !s_HeldBefore.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !s_Held.Contains(key) && s_HeldBefore.Contains(key); }

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode lKey in s_Held)
                    if (!s_HeldBefore.Contains(lKey))
                        return true;
                return false;
            }
        }
    }
}
