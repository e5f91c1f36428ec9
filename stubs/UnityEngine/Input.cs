// Stand-in for UnityEngine.Input: the keyboard as the host or a test sets it; a key is "down" on the frame after it is pressed.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        // The frame each held key went down on.
        private static readonly Dictionary<KeyCode, int> held = new Dictionary<KeyCode, int>();

        static Input()
        {
            Engine.AfterReset += held.Clear;
        }

        // Pressing or releasing between frames; the next frame sees the change.
        public static void SetKey(KeyCode key, bool down)
        {
            if (!down)
            {
                held.Remove(key);
            }
            else if (!held.ContainsKey(key))
            {
                held[key] = Time.frameCount + 1;
            }
        }

        public static bool GetKey(KeyCode key)
        {
            return held.ContainsKey(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return held.TryGetValue(key, out int frame) && frame == Time.frameCount;
        }
    }
}
