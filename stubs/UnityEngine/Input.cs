// Stand-in for UnityEngine.Input: keys, axes and the pointer as the host set them. What the host sets between
// frames is what the next frame sees; GetKeyDown/GetKeyUp report the changes from the frame before.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<KeyCode> hostHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> taps = new HashSet<KeyCode>();
        private static HashSet<KeyCode> held = new HashSet<KeyCode>();
        private static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();
        private static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        private static string typed = string.Empty;

        public static Vector3 mousePosition { get; private set; }

        // The characters typed in this frame ('\b' for backspace, '\n' for enter).
        public static string inputString { get; private set; } = string.Empty;

        public static bool anyKey => held.Count > 0;

        public static bool anyKeyDown
        {
            get
            {
                foreach (KeyCode key in held)
                {
                    if (!heldBefore.Contains(key))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && !heldBefore.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return !held.Contains(key) && heldBefore.Contains(key);
        }

        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        // Host side: holds or releases a key from the next frame on.
        public static void SetKey(KeyCode key, bool isHeld)
        {
            if (isHeld)
            {
                hostHeld.Add(key);
            }
            else
            {
                hostHeld.Remove(key);
            }
        }

        // Host side: presses a key for the next frame only (down in that frame, up in the one after).
        public static void TapKey(KeyCode key)
        {
            taps.Add(key);
        }

        // Host side: types text that inputString reports in the next frame only.
        public static void TypeText(string text)
        {
            typed += text;
        }

        // Host side: sets the value GetAxis returns.
        public static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        // Host side: sets the pointer position in screen pixels.
        public static void SetMousePosition(Vector3 position)
        {
            mousePosition = position;
        }

        internal static void BeginFrame()
        {
            heldBefore = held;
            held = new HashSet<KeyCode>(hostHeld);
            held.UnionWith(taps);
            taps.Clear();
            inputString = typed;
            typed = string.Empty;
        }

        internal static void Reset()
        {
            hostHeld.Clear();
            taps.Clear();
            held = new HashSet<KeyCode>();
            heldBefore = new HashSet<KeyCode>();
            axes.Clear();
            typed = string.Empty;
            inputString = string.Empty;
            mousePosition = Vector3.zero;
        }
    }
}
