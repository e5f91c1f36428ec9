/// <summary>
/// True when a non-empty icon name has a source entry, with case ignored.
/// </summary>
public class SourceCatalog
{
    public bool HasSource(string icon)
    {
        return !string.IsNullOrEmpty(icon) && StringHelpers.Sources.ContainsKey(icon);
    }
}
