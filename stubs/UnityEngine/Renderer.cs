// Stand-in for UnityEngine.Renderer: what the game sets on a renderer is kept; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;

        private readonly Dictionary<int, Color> propertyColors = new Dictionary<int, Color>();

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.colors.Clear();
            foreach (KeyValuePair<int, Color> value in propertyColors)
            {
                properties.colors[value.Key] = value.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            propertyColors.Clear();
            foreach (KeyValuePair<int, Color> value in properties.colors)
            {
                propertyColors[value.Key] = value.Value;
            }
        }
    }
}
