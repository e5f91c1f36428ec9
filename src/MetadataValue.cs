/*
 * Wraps metadata text with a sort key. Angle-bracket tags are stripped, and the text is trimmed
 * and lower-cased; comparisons use ordinal order of that key.
 */
using System;
using System.Text.RegularExpressions;

public class MetadataValue : IComparable<MetadataValue>
{
    /// <summary>
    /// Matches any '&lt;...&gt;' run, so "&lt;b&gt;Rock&lt;/b&gt;" strips to "Rock".
    /// </summary>
    private static readonly Regex Tags = new Regex("<[^>]*>");

    public readonly string Text;

    public readonly string SortKey;

    private MetadataValue(string text)
    {
        Text = text;
        SortKey = Strip(text).Trim().ToLowerInvariant();
    }

    public static MetadataValue Create(MetadataType type, string text, int index)
    {
        return new MetadataValue(text);
    }

    public string Stripped => Strip(Text);

    public static string Strip(string text)
    {
        return Tags.Replace(text, string.Empty);
    }

    public int CompareTo(MetadataValue other)
    {
        return string.CompareOrdinal(SortKey, other.SortKey);
    }
}
