using System.IO;
using System.Linq;

public static class FileUtility
{
    // Files matching any of the patterns separated by '|' (e.g. "*.mp4|*.webm").
    public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        return searchPattern.Split('|').SelectMany(pattern => Directory.GetFiles(path, pattern, searchOption)).ToArray();
    }
}
