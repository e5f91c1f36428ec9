public class SourceCatalog
{
    public bool ʹʽʺʼʹʷʳʳʶʼˀ(string icon)
    {
        return !string.IsNullOrEmpty(icon) && StringHelpers.Sources.ContainsKey(icon);
    }
}
