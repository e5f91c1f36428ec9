// The server list's columns in order; ServerListMenu indexes its sort icons by them.
public enum SortOrder
{
    None = -1,
    Name,
    Joinable,
    Password,
    Players,
    Spectators,
    GameMode
}
