// Stand-in of the Unity engine: input. The host holds and releases buttons, keys and axes;
// a press is "down" on the frame it happens, a release is "up" on the frame after it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { E, H, LeftShift, Joystick1Button5 }

    public static class Input
    {
        static readonly HashSet<string> held = new HashSet<string>(), down = new HashSet<string>(), up = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetButton(string name) => held.Contains(name);
        public static bool GetButtonDown(string name) => down.Contains(name);
        public static bool GetButtonUp(string name) => up.Contains(name);
        public static bool GetKey(KeyCode key) => GetButton(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetKeyUp(KeyCode key) => GetButtonUp(key.ToString());
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0f;
        public static float GetAxisRaw(string name) => GetAxis(name);

        /// <summary>Holds or releases a button of the Input Manager, or a KeyCode by its name.</summary>
        public static void SetButton(string name, bool pressed)
        {
            if (pressed && held.Add(name)) down.Add(name);
            if (!pressed && held.Remove(name)) up.Add(name);
        }

        public static void SetKey(KeyCode key, bool pressed) => SetButton(key.ToString(), pressed);
        public static void SetAxis(string name, float value) => axes[name] = value;

        /// <summary>Releases every button, key and axis.</summary>
        public static void ReleaseAll()
        {
            foreach (string name in new List<string>(held)) SetButton(name, false);
            axes.Clear();
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
        }

        internal static void Reset()
        {
            held.Clear();
            EndFrame();
            axes.Clear();
        }
    }
}
