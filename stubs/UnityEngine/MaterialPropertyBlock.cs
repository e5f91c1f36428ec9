// Stand-in for UnityEngine.MaterialPropertyBlock: shader values set per renderer, kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            return floats.TryGetValue(nameID, out float value) ? value : 0f;
        }
    }
}
