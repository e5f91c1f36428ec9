// Stand-in for UnityEngine.Renderer: what the game sets on a renderer is kept; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        private readonly Dictionary<int, float> propertyFloats = new Dictionary<int, float>();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.floats.Clear();
            foreach (KeyValuePair<int, float> value in propertyFloats)
            {
                properties.floats[value.Key] = value.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyFloats.Clear();
            foreach (KeyValuePair<int, float> value in properties.floats)
            {
                propertyFloats[value.Key] = value.Value;
            }
        }
    }
}
