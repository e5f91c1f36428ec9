// SongLibrary's handle on the source list that StringHelpers loads.
public class SourceCatalog
{
    // Whether the icon names a known source.
    public bool ʹʽʺʼʹʷʳʳʶʼˀ(string icon)
    {
        return !string.IsNullOrEmpty(icon) && StringHelpers.Sources.ContainsKey(icon);
    }
}
