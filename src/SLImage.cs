/*
 * Decodes an encoded image into RGBA bytes and can resize it by nearest-neighbour sampling. It
 * copies the pixels into a Color32 array with the rows flipped, so the bottom row comes first, as
 * Unity textures expect.
 */
using System;
using StbImageSharp;
using Unity.Collections;
using UnityEngine;

public class SLImage : IDisposable
{
    private byte[] rgba;

    private int width;

    private int height;

    public SLImage(byte[] encoded)
    {
        ImageResult image = ImageResult.FromMemory(encoded, ColorComponents.RedGreenBlueAlpha);
        rgba = image.Data;
        width = image.Width;
        height = image.Height;
    }

    public void Resize(int width, int height)
    {
        // A value of -1 keeps that dimension unchanged.
        width = width == -1 ? this.width : width;
        height = height == -1 ? this.height : height;
        byte[] resized = new byte[width * height * 4];
        for (int y = 0; y < height; y++)
        {
            for (int x = 0; x < width; x++)
            {
                // Each target pixel copies the source pixel at scaled coordinates: shrinking 4x4
                // to 2x2, target (1,1) reads source (2,2).
                Array.Copy(rgba, (y * this.height / height * this.width + x * this.width / width) * 4, resized, (y * width + x) * 4, 4);
            }
        }
        rgba = resized;
        this.width = width;
        this.height = height;
    }

    public void CopyPixelsTo(NativeArray<Color32> pixels)
    {
        for (int i = 0; i < width * height; i++)
        {
            // Target rows count from the bottom: with a height of 3, target row 0 reads source row
            // 2.
            int source = ((height - 1 - i / width) * width + i % width) * 4;
            pixels[i] = new Color32 { r = rgba[source], g = rgba[source + 1], b = rgba[source + 2], a = rgba[source + 3] };
        }
    }

    public void Dispose()
    {
        rgba = null;
    }
}
