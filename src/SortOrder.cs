/// <summary>
/// None is -1, so Name is 0 and the other values count up from there.
/// </summary>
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
