using System;
using System.Collections.Generic;

// The song source list (icon name = display name, one a line), shared with SourceCatalog.
public static class StringHelpers
{
    internal static readonly Dictionary<string, string> Sources = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    // Loads the source list.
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

    // Whether the icon names a known source; reading through SongLibrary.Sources loads the list first.
    public static bool ʹʽʺʼʹʷʳʳʶʼˀ(string icon)
    {
        return SongLibrary.Sources.ʹʽʺʼʹʷʳʳʶʼˀ(icon);
    }

    // The display name of an icon's source.
    public static string ʳˁʾʼʼʷʸʳʲˀʻ(string icon)
    {
        return ʹʽʺʼʹʷʳʳʶʼˀ(icon) ? Sources[icon] : icon;
    }
}
