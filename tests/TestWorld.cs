using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A fresh stand-in engine with the game's global objects, as the program sets them up before a song.
public static class TestWorld
{
    /// <summary>
    /// Tests share static state, so parallel runs are off. Start resets the engine and fills
    /// trackMetaData with an empty SongEntry when no song is passed.
    /// </summary>
    public static GlobalVariables Start(SongEntry song = null)
    {
        Engine.Reset();
        GlobalVariables globals = new GameObject("Global Variables").AddComponent<GlobalVariables>();
        globals.trackMetaData = song ?? new SongEntry();
        return globals;
    }
}
