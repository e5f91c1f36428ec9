// The metadata fields of a song, in the order of SongLibrary's unknown names and its cache.
public enum ʵʷʷʸʴʳʳʴʿˁʼ : byte
{
    Name,
    Artist,
    Album,
    Genre,
    Year,
    Charter,
    Playlist
}
