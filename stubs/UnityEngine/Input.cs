// Stand-in for UnityEngine.Input on a touch device: touches (the first one also drives mouse
// button 0, as Unity simulates the mouse from touches), key releases and the accelerometer.
// PressTouch/MoveTouch/LiftTouch/ReleaseKey and the acceleration setter are the host's hooks. Own code, no Unity source.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode { None, Escape, Return, Space }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> current = new List<Touch>();
        static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingKeysUp = new HashSet<KeyCode>();
        static bool mouseDown;

        static Input()
        {
            EngineLoop.OnReset(() =>
            {
                current.Clear();
                keysUp.Clear();
                pendingKeysUp.Clear();
                mouseDown = false;
                acceleration = new Vector3(0f, 0f, -1f);
            });
        }

        /// <summary>Device tilt; lying flat reads (0, 0, -1). Set by the host. // host hook</summary>
        public static Vector3 acceleration { get; set; } = new Vector3(0f, 0f, -1f); // host hook

        public static int touchCount
        {
            get { return current.Count; }
        }

        public static Touch GetTouch(int index)
        {
            return current[index];
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && mouseDown;
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return keysUp.Contains(key);
        }

        /// <summary>Puts a finger down; the next frame sees it Began. // host hook</summary>
        public static void PressTouch(int fingerId, Vector2 position) // host hook
        {
            current.RemoveAll(t => t.fingerId == fingerId);
            current.Add(new Touch { fingerId = fingerId, position = position, phase = TouchPhase.Began });
            if (current.Count == 1)
            {
                mouseDown = true;
            }
        }

        /// <summary>Moves a finger that is down; the next frame sees it Moved. // host hook</summary>
        public static void MoveTouch(int fingerId, Vector2 position) // host hook
        {
            int i = current.FindIndex(t => t.fingerId == fingerId);
            Touch touch = current[i];
            touch.deltaPosition = position - touch.position;
            touch.position = position;
            if (touch.phase != TouchPhase.Began)
            {
                touch.phase = TouchPhase.Moved;
            }
            current[i] = touch;
        }

        /// <summary>Lifts a finger; the next frame sees it Ended, the one after no longer. // host hook</summary>
        public static void LiftTouch(int fingerId) // host hook
        {
            int i = current.FindIndex(t => t.fingerId == fingerId);
            Touch touch = current[i];
            touch.phase = TouchPhase.Ended;
            touch.deltaPosition = Vector2.zero;
            current[i] = touch;
        }

        /// <summary>Releases a key (Escape is the device's back button) for the next frame. // host hook</summary>
        public static void ReleaseKey(KeyCode key) // host hook
        {
            pendingKeysUp.Add(key);
        }

        internal static void BeginFrame()
        {
            keysUp.Clear();
            keysUp.UnionWith(pendingKeysUp);
            pendingKeysUp.Clear();
        }

        internal static void EndFrame()
        {
            current.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
            for (int i = 0; i < current.Count; i++)
            {
                Touch touch = current[i];
                touch.phase = TouchPhase.Stationary;
                touch.deltaPosition = Vector2.zero;
                current[i] = touch;
            }
            mouseDown = false;
            keysUp.Clear();
        }
    }
}
