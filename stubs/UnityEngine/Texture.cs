// Stand-in for UnityEngine.Texture: the base of images the game shows, with their size.
namespace UnityEngine
{
    public class Texture : Object
    {
        public int width { get; internal set; }

        public int height { get; internal set; }
    }
}
