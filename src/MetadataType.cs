/// <summary>
/// Byte-sized kinds of song metadata, from name through playlist.
/// </summary>
public enum MetadataType : byte
{
    Name,
    Artist,
    Album,
    Genre,
    Year,
    Charter,
    Playlist
}
