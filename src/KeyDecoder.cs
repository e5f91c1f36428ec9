/// <summary>
/// XORs a value with a key; applying the same key again restores it.
/// </summary>
public static class KeyDecoder
{
    public static ulong Decode(ulong encoded, ulong key)
    {
        return encoded ^ key;
    }
}
