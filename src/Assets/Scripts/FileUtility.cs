using System.IO;
using System.Linq;

// Directory.GetFiles with several search patterns at once, separated by '|' (e.g. "*.mp4|*.webm").
public static class FileUtility
{
    public static string[] GetFiles(string path, string searchPatterns, SearchOption searchOption)
    {
        return searchPatterns.Split('|').SelectMany(pattern => Directory.GetFiles(path, pattern, searchOption)).ToArray();
    }
}
