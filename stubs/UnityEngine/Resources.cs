// Stand-in for UnityEngine.Resources: text assets from the Resources folder shipped beside the binaries (src/Resources/).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }

        public static Object Load(string path)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path))
                : null;
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllText(file));
            asset.name = Path.GetFileName(path);
            return asset;
        }
    }
}
