// Stand-in for UnityEngine.ImageConversion: decodes PNG/JPG (and the other formats StbImageSharp reads) into a Texture2D.
using System;
using StbImageSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>
        /// markNonReadable is ignored here, unlike Unity, where true makes the texture's pixels
        /// unreadable from script after the upload.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable = false)
        {
            ImageResult image;
            try
            {
                image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            tex.width = image.Width;
            tex.height = image.Height;
            tex.pixels = new Color32[image.Width * image.Height];
            for (int i = 0; i < tex.pixels.Length; i++)
            {
                int source = ((image.Height - 1 - i / image.Width) * image.Width + i % image.Width) * 4;
                tex.pixels[i] = new Color32 { r = image.Data[source], g = image.Data[source + 1], b = image.Data[source + 2], a = image.Data[source + 3] };
            }
            return true;
        }
    }
}
