using System;
using System.Collections.Generic;

public static class StringHelpers
{
    internal static readonly Dictionary<string, string> Sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    public static void ʶˁʵʵʷʻʷˀˁʵʹ(string text)
    {
        Sources.Clear();
        foreach (string line in text.Split('\n'))
        {
            int separator = line.IndexOf('=');
            if (separator > 0)
            {
                Sources[line.Substring(0, separator).Trim()] = line.Substring(separator + 1).Trim();
            }
        }
    }

    public static bool ʹʽʺʼʹʷʳʳʶʼˀ(string icon)
    {
        return SongLibrary.Sources.ʹʽʺʼʹʷʳʳʶʼˀ(icon);
    }

    public static string ʳˁʾʼʼʷʸʳʲˀʻ(string icon)
    {
        return ʹʽʺʼʹʷʳʳʶʼˀ(icon) ? Sources[icon] : icon;
    }
}
