using System.IO;
using UnityEngine;

// The image that previews a background file: its cached thumbnail (Thumbnails/<name>.png in the data folder) when
// there is one, else the file itself (a picture previews itself; a video without a thumbnail shows none).
public static class ThumbnailCache
{
    public static string ʹˁʼʴʳˁʷʿʸʼʼ(string fileName)
    {
        string thumbnail = Path.Combine(Application.persistentDataPath, "Thumbnails", Path.GetFileNameWithoutExtension(fileName) + ".png");
        return File.Exists(thumbnail) ? thumbnail : fileName;
    }
}
