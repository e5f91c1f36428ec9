/*
 * Accepts several patterns separated by '|' and returns the matches pattern by pattern; a file
 * that matches two patterns appears twice.
 */
using System.IO;
using System.Linq;

public static class FileUtility
{
    public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
    {
        return searchPattern.Split('|').SelectMany(pattern => Directory.GetFiles(path, pattern, searchOption)).ToArray();
    }
}
