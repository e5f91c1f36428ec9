// The online states (each has a module) and the commands the host sends to the current module.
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
    // SoloCounter asks for the gameplay module under this name.
    Solo = Gameplay
}
