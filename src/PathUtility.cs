/*
 * File-system helpers: plugin and data folders, audio lookup that tries extensions in order, and
 * file-name cleanup.
 */
using System;
using System.IO;
using UnityEngine;

public static class PathUtility
{
    public static string GetPluginDirectory()
    {
        return Path.Combine(AppContext.BaseDirectory, "Plugins");
    }

    public static string FindAudioFile(string pathWithoutExtension, string[] extensions, int extensionCount)
    {
        // A negative count tries every extension, and a larger count is capped at the array
        // length; the first existing file wins.
        int count = extensionCount < 0 ? extensions.Length : Math.Min(extensionCount, extensions.Length);
        for (int i = 0; i < count; i++)
        {
            if (File.Exists(pathWithoutExtension + extensions[i]))
            {
                return pathWithoutExtension + extensions[i];
            }
        }
        return null;
    }

    public static string GetDataFolder()
    {
        return Application.persistentDataPath;
    }

    public static string ReplaceInvalidFileNameChars(string name)
    {
        // Each invalid character becomes '_', so "a::b" turns into "a__b".
        return string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
    }
}
