/// <summary>
/// Byte-sized game commands; Solo is an alias with the same value as Gameplay.
/// </summary>
public enum GameCommand : byte
{
    OnlineMenu,
    Setlist,
    PlayerSelection,
    Gameplay,
    Results,
    Quit,
    Start,
    Cancel,
    Continue,
    EndSong,
    Restart,
    NextSong,
    ReturnToMenu,
    Host_Forced_Retry,
    Solo = Gameplay
}
