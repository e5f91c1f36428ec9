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
