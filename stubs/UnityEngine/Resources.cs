// Stand-in for UnityEngine.Resources: the assets the host registered by path (Engine.RegisterResource), and text assets
// from the Resources folder shipped beside the binaries (src/Resources/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registered = new Dictionary<string, Object>();

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static Object Load(string path)
        {
            if (registered.TryGetValue(path, out Object asset))
            {
                return asset;
            }
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null)
            {
                return null;
            }
            // Every file found here becomes a TextAsset, unlike Unity, which returns whatever
            // asset type the file was imported as.
            TextAsset text = new TextAsset(File.ReadAllText(file));
            text.name = Path.GetFileName(path);
            return text;
        }
    }
}
