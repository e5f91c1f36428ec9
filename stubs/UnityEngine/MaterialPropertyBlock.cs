// Stand-in for UnityEngine.MaterialPropertyBlock: shader values set per renderer, kept by property id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, Color> colors = new Dictionary<int, Color>();

        public void SetColor(int nameID, Color value)
        {
            colors[nameID] = value;
        }
    }
}
