// Stand-in for UnityEngine.MaterialPropertyBlock: shader values set per renderer, kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        internal readonly Dictionary<int, Vector4> vectors = new Dictionary<int, Vector4>();

        public void SetFloat(int nameID, float value)
        {
            floats[nameID] = value;
        }

        public float GetFloat(int nameID)
        {
            return floats.TryGetValue(nameID, out float value) ? value : 0f;
        }

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }

        public Color GetColor(int nameID)
        {
            return colors.TryGetValue(nameID, out Color value) ? value : default;
        }

        public void SetVector(int nameID, Vector4 value)
        {
            vectors[nameID] = value;
        }

        public Vector4 GetVector(int nameID)
        {
            return vectors.TryGetValue(nameID, out Vector4 value) ? value : default;
        }

        internal void CopyTo(MaterialPropertyBlock other)
        {
            other.floats.Clear();
            other.colors.Clear();
            other.vectors.Clear();
            foreach (KeyValuePair<int, float> value in floats)
            {
                other.floats[value.Key] = value.Value;
            }
            foreach (KeyValuePair<int, Color> value in colors)
            {
                other.colors[value.Key] = value.Value;
            }
            foreach (KeyValuePair<int, Vector4> value in vectors)
            {
                other.vectors[value.Key] = value.Value;
            }
        }
    }
}
