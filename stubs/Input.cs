// Stand-in of the Unity Input System's keyboard, only the members that src/ calls. The runner sets the
// keys from its input lines.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    public class KeyControl
    {
        public bool isPressed { get; internal set; }
        public bool wasPressedThisFrame { get; internal set; }
    }

    public class Keyboard
    {
        public static Keyboard current { get; internal set; }

        // by the names that the runner's input lines use
        internal readonly Dictionary<string, KeyControl> keys = new Dictionary<string, KeyControl>();
        public Keyboard() { foreach (var k in new[] { "w", "a", "s", "d", "e", "f", "r", "esc" }) keys[k] = new KeyControl(); }

        public KeyControl wKey => keys["w"];
        public KeyControl aKey => keys["a"];
        public KeyControl sKey => keys["s"];
        public KeyControl dKey => keys["d"];
        public KeyControl eKey => keys["e"];
        public KeyControl fKey => keys["f"];
        public KeyControl rKey => keys["r"];
        public KeyControl escapeKey => keys["esc"];
    }
}
