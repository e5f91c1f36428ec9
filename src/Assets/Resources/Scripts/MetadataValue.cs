using System;
using System.Text.RegularExpressions;

// One distinct metadata text (an artist, an album ...), shared by every song that has it.
public class MetadataValue : IComparable<MetadataValue>
{
    private static readonly Regex Tags = new Regex("<[^>]*>");

    public readonly string Text2;

    // The group key: the text without rich-text tags, trimmed and lower case.
    public readonly string ʿʻʸʻʲʷʴˁˁʸʴ;

    private MetadataValue(string text)
    {
        Text2 = text;
        ʿʻʸʻʲʷʴˁˁʸʴ = Strip(text).Trim().ToLowerInvariant();
    }

    // The factory SongLibrary interns values through; index is the value's place in its type's list.
    public static MetadataValue ˀʲʾʼʼʷʶʿʽʷʿ(ʵʷʷʸʴʳʳʴʿˁʼ type, string text, int index)
    {
        return new MetadataValue(text);
    }

    // The display text.
    public string ʿʷˁʵʾʷʼˁʺʾʹ => Text2;

    public string Stripped => Strip(Text2);

    public static string Strip(string text)
    {
        return Tags.Replace(text, string.Empty);
    }

    public int CompareTo(MetadataValue other)
    {
        return string.CompareOrdinal(ʿʻʸʻʲʷʴˁˁʸʴ, other.ʿʻʸʻʲʷʴˁˁʸʴ);
    }
}
