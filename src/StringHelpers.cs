/*
 * Keeps a case-insensitive table that maps icon names to display names, loaded from key=value
 * lines.
 */
using System;
using System.Collections.Generic;

public static class StringHelpers
{
    internal static readonly Dictionary<string, string> Sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public static void LoadSources(string text)
    {
        Sources.Clear();
        foreach (string line in text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            // Lines with no = or starting with one are skipped. Keys and values are trimmed, which
            // also drops a trailing \r, and a later duplicate key replaces the earlier one.
            if (separator > 0)
            {
                Sources[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
    }

    public static string GetSourceName(string icon)
    {
        return SongLibrary.Sources.HasSource(icon) ? Sources[icon] : icon;
    }
}
