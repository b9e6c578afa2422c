// Stand-in for Unity's Input: keys, mouse, touches and gyro hold what the host sets (Input.Host* setters); nothing reads a device.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude { get; set; } = Quaternion.identity;
        public Vector3 rotationRate { get; set; }
        public Vector3 rotationRateUnbiased { get; set; }
        public Vector3 gravity { get; set; } = new Vector3(0, 0, -1);
        public Vector3 userAcceleration { get; set; }
        public float updateInterval { get; set; } = 1f / 60f;
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> pendingDown = new HashSet<KeyCode>(), pendingUp = new HashSet<KeyCode>();
        static readonly List<Touch> touchList = new List<Touch>();
        public static Vector3 mousePosition { get; set; }
        public static Vector3 acceleration { get; set; } = new Vector3(0, 0, -1);
        public static DeviceOrientation deviceOrientation { get; set; } = DeviceOrientation.Portrait;
        public static Gyroscope gyro { get; private set; } = new Gyroscope();
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool anyKey => held.Count > 0;
        public static bool anyKeyDown => down.Count > 0;
        public static int touchCount => touchList.Count;
        public static Touch[] touches => touchList.ToArray();
        public static Touch GetTouch(int index) => touchList[index];
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButton(int button) => held.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        public static bool GetMouseButtonUp(int button) => up.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// GetAxis always returns 0, even for an axis name that is not defined, where Unity throws
        /// an ArgumentException. No axis follows keys or the mouse.
        /// </summary>
        public static float GetAxis(string axisName) => 0;

        // Host side: a press shows as GetKeyDown (and GetKey) during the next frame; a release as GetKeyUp in the next frame.
        public static void HostKeyDown(KeyCode key) => pendingDown.Add(key);
        public static void HostKeyUp(KeyCode key) => pendingUp.Add(key);
        public static void HostPress(KeyCode key) { pendingDown.Add(key); pendingUp.Add(key); }
        /// <summary>
        /// Touches stay exactly as set in later frames, with phase and positions unchanged. Unity
        /// moves each touch on from Began and drops it after Ended.
        /// </summary>
        public static void HostSetTouches(params Touch[] t) { touchList.Clear(); touchList.AddRange(t); }

        internal static void BeginFrame()
        {
            down.Clear(); up.Clear();
            foreach (var k in pendingUp) if (held.Contains(k) && !pendingDown.Contains(k)) up.Add(k);
            held.ExceptWith(up); pendingUp.ExceptWith(up);
            down.UnionWith(pendingDown); held.UnionWith(pendingDown); pendingDown.Clear();
        }
        internal static void Clear()
        {
            held.Clear(); down.Clear(); up.Clear(); pendingDown.Clear(); pendingUp.Clear(); touchList.Clear();
            mousePosition = Vector3.zero; acceleration = new Vector3(0, 0, -1); deviceOrientation = DeviceOrientation.Portrait; gyro = new Gyroscope();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Home = 278, End = 279, Menu = 319, Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
        AndroidBack = Escape,
    }
}
