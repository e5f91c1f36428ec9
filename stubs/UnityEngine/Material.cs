// Stand-in for UnityEngine.Material: a shader setup the game hands to renderers, with its keywords and textures;
// nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly HashSet<string> keywords = new HashSet<string>();

        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public Material()
        {
        }

        public Material(Material source)
        {
            if (source != null)
            {
                keywords.UnionWith(source.keywords);
                foreach (KeyValuePair<string, Texture> texture in source.textures)
                {
                    textures[texture.Key] = texture.Value;
                }
            }
        }

        public void EnableKeyword(string keyword)
        {
            keywords.Add(keyword);
        }

        public void SetTexture(string name, Texture value)
        {
            textures[name] = value;
        }
    }
}
