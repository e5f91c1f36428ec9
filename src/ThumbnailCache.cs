/*
 * Returns a PNG with the same base name from the Thumbnails folder under persistent data when one
 * exists, and otherwise returns the given path unchanged.
 */
using System.IO;
using UnityEngine;

public static class ThumbnailCache
{
    public static string GetThumbnailPath(string fileName)
    {
        string thumbnail = Path.Combine(Application.persistentDataPath, "Thumbnails", Path.GetFileNameWithoutExtension(fileName) + ".png");
        return File.Exists(thumbnail) ? thumbnail : fileName;
    }
}
