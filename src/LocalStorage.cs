/*
 * Key-value store that keeps one text file per key inside a folder; a missing key reads as an
 * empty string, and writes create the folder first.
 */
using System.IO;

public class LocalStorage
{
    private readonly string folder;

    public LocalStorage(string path)
    {
        folder = path;
    }

    public string Get(string key)
    {
        string file = Path.Combine(folder, key);
        return File.Exists(file) ? File.ReadAllText(file) : "";
    }

    public void Set(string key, string value)
    {
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, key), value);
    }
}
