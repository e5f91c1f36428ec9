// Stand-in for UnityEngine.Texture2D: an image's size and pixels (rows bottom-up, as Unity keeps them); nothing is drawn.
namespace UnityEngine
{
    public class Texture2D : Object
    {
        internal Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        public int width { get; internal set; }

        public int height { get; internal set; }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }
    }
}
