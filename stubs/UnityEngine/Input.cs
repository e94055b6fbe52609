// Stand-in for Unity's Input: keys, mouse buttons, the default buttons and axes, all fed by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    // The host parses keys by name.
    public enum KeyCode
    {
        None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Space, Return, Escape, Tab, Backspace, UpArrow, DownArrow, LeftArrow, RightArrow,
        LeftShift, RightShift, LeftControl, RightControl, LeftAlt, RightAlt, Mouse0, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static HashSet<KeyCode> current = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        // ---- fed by the host ----
        public static void Press(KeyCode key) { pressed.Add(key); }
        public static void Hold(KeyCode key) { held.Add(key); }
        public static void Release(KeyCode key) { held.Remove(key); }
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static void Reset()
        {
            held.Clear(); pressed.Clear(); current.Clear(); previous.Clear(); axes.Clear();
            mousePosition = Vector3.zero;
        }

        internal static void BeginFrame()
        {
            previous = current;
            current = new HashSet<KeyCode>(held);
            current.UnionWith(pressed);
            pressed.Clear();
        }

        // ---- read by the scripts ----
        public static bool GetKey(KeyCode key) { return current.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return current.Contains(key) && !previous.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !current.Contains(key) && previous.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(Enum.Parse<KeyCode>("Mouse" + button)); }

        public static bool anyKeyDown { get { foreach (KeyCode k in current) if (!previous.Contains(k)) return true; return false; } }

        static KeyCode[] Button(string buttonName)
        {
            switch (buttonName)
            {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt };
                case "Jump": return new[] { KeyCode.Space };
                default: throw new ArgumentException("No button named " + buttonName);
            }
        }

        public static bool GetButton(string buttonName) { return Array.Exists(Button(buttonName), GetKey); }
        public static bool GetButtonDown(string buttonName) { return Array.Exists(Button(buttonName), GetKeyDown); }
        public static bool GetButtonUp(string buttonName) { return Array.Exists(Button(buttonName), GetKeyUp) && !GetButton(buttonName); }

        public static float GetAxis(string axisName)
        {
            axes.TryGetValue(axisName, out float value);
            // An axis name that was never set gives 0 here, while Unity throws an
            // ArgumentException. Horizontal and Vertical also jump straight to the clamped value
            // of the keys plus the set value, with none of the smoothing Unity's GetAxis applies.
            if (axisName == "Horizontal") return Mathf.Clamp(value + Keys(KeyCode.D, KeyCode.RightArrow) - Keys(KeyCode.A, KeyCode.LeftArrow), -1f, 1f);
            if (axisName == "Vertical") return Mathf.Clamp(value + Keys(KeyCode.W, KeyCode.UpArrow) - Keys(KeyCode.S, KeyCode.DownArrow), -1f, 1f);
            return value;
        }

        /// <summary>
        /// Gives exactly the same value as GetAxis in this stub. In Unity, GetAxisRaw skips the
        /// smoothing that GetAxis applies, so the two differ there.
        /// </summary>
        public static float GetAxisRaw(string axisName) { return GetAxis(axisName); }

        static float Keys(KeyCode a, KeyCode b) { return GetKey(a) || GetKey(b) ? 1f : 0f; }
    }
}
