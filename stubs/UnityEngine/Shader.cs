// Stand-in for UnityEngine.Shader: global shader properties by id.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Shader
    {
        private static readonly List<string> names = new List<string>();

        private static readonly Dictionary<int, float> globalFloats = new Dictionary<int, float>();

        public static int PropertyToID(string name)
        {
            if (!names.Contains(name))
            {
                names.Add(name);
            }
            return names.IndexOf(name);
        }

        /// <summary>
        /// The value is only stored; this stub has no GetGlobalFloat to read it back.
        /// </summary>
        public static void SetGlobalFloat(int nameID, float value)
        {
            globalFloats[nameID] = value;
        }

    }
}
