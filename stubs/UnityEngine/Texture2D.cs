// Stand-in for UnityEngine.Texture2D: an image's size and pixels (rows bottom-up, as Unity keeps them); nothing is drawn.
using UnityEngine.Experimental.Rendering;

namespace UnityEngine
{
    public class Texture2D : Texture
    {
        internal Color32[] pixels;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color32[width * height];
        }

        /// <summary>
        /// Format and flags are ignored here, unlike Unity.
        /// </summary>
        public Texture2D(int width, int height, GraphicsFormat format, TextureCreationFlags flags) : this(width, height)
        {
        }

        // Sends the pixels to the graphics card; there is none.
        public void Apply()
        {
        }

        public Color32[] GetPixels32()
        {
            return (Color32[])pixels.Clone();
        }
    }
}
