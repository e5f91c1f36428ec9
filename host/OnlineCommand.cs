using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;

// The online command: one bot player on the lobby's screens joins the server at the address through the online menu,
// and runs frames at 60 a second of real time through one song to its results (where it prints every player's final
// stats) and back to the lobby. What the player presses comes in order, each once its screen is up: ready on the player
// selection and on the results; as the lobby's host (the game's OnlineLobby.IsHost: the server makes the first player to
// join it), once another player is in and the song sync is done, it also takes the setlist, adds the first song everyone
// has, locks and starts it, continues when every player is ready, and leaves the results after two seconds.
public static class OnlineCommand
{
    public static int Run(string[] args)
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? Path.GetFullPath("data"));
        Settings.Load();
        SongScanner.Scan(Directory.CreateDirectory(Program.Option(args, "--songs", Path.Combine(Application.persistentDataPath, "Songs"))).FullName);
        PlayerProfile profile = Boot.Profile(Instrument.Guitar, Difficulty.Expert, true);
        profile.playerName.CurrentValue = Program.Option(args, "--name", "Player");
        GlobalVariables globals = Boot.Start(null, profile);
        OnlineScenes.Register();
        SceneManager.LoadScene("Main Menu");
        Engine.Frame(1f / 60f);
        UnityEngine.Object.FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = args[1] });
        int resultsFrames = 0;
        (bool hostOnly, Func<bool> ready, Action press)[] steps =
        {
            (true, () => Screen<OnlineMenuState>() && globals.playerCount > 1 && SongLibrary.AllSongs.Any(song => song.isAvailableOnline), () => Lobby.SetReadyState(GameCommand.Setlist)),
            (true, () => Screen<SetlistState>(), () => Module<SetlistState>().SelectSong(SongLibrary.AllSongs.First(song => song.isAvailableOnline))),
            (true, () => UnityEngine.Object.FindObjectOfType<SetlistMenu>().songs.Count > 0, () => Module<SetlistState>().SetSongLocked(true)),
            (true, () => true, () => Lobby.SetReadyState(GameCommand.Start)),
            (false, () => Screen<PlayerSelectionScreen>(), () => Lobby.SendStart()),
            (true, () => UnityEngine.Object.FindObjectsOfType<PlayerSelectionMenu>().All(menu => !Remote(menu.PlayerIndex) || menu.isReady), () => Lobby.SetReadyState(GameCommand.Continue)),
            (false, () => Screen<ResultsState>() && GameObject.Find("Results") != null, () =>
            {
                PrintResults(globals);
                Lobby.SendStart();
            }),
            (true, () => ++resultsFrames > 120, () => Lobby.SetReadyState(GameCommand.Quit)),
            (false, () => Screen<OnlineMenuState>() && GameObject.Find("Menu") != null, () => Console.WriteLine("Back in the lobby"))
        };
        Stopwatch clock = Stopwatch.StartNew();
        int step = 0;
        for (int frame = 1; frame < 60 * 60 * 30; frame++)
        {
            Engine.Frame(1f / 60f);
            while (step < steps.Length && steps[step].hostOnly && CHNetManager.instance.IsConnected && !Lobby.IsHost)
            {
                step++;
            }
            if (step < steps.Length && steps[step].ready())
            {
                steps[step++].press();
            }
            if (step == steps.Length)
            {
                CHNetManager.instance.Disconnect();
                return 0;
            }
            if (CHNetManager.instance.IsDisconnected)
            {
                Console.WriteLine("Disconnected");
                return 1;
            }
            Thread.Sleep(Math.Max(0, (int)(frame * 1000L / 60 - clock.ElapsedMilliseconds)));
        }
        Console.WriteLine("No results after 30 minutes.");
        return 1;
    }

    private static OnlineLobby Lobby => OnlineLobby.Instance;

    private static bool Screen<T>() where T : GameplayModule
    {
        return Lobby.GetCurrentModule() is T;
    }

    private static T Module<T>() where T : GameplayModule
    {
        return (T)Lobby.GetCurrentModule();
    }

    private static bool Remote(int slot)
    {
        CHPlayer player = GlobalVariables.instance.CHPlayerList[slot];
        return player.isPlaying && player.IsRemote;
    }

    // A line per player: slot, name and the final stats.
    private static void PrintResults(GlobalVariables globals)
    {
        Console.WriteLine("Results: " + globals.trackMetaData.Name_StrippedTags);
        foreach (CHPlayer player in globals.CHPlayerList.Where(player => player.isPlaying))
        {
            PlayerStats stats = VersusScoring.PlayerStats[player.playerIndex];
            Console.WriteLine("  " + player.playerIndex + " " + player.playerProfile.playerName.CurrentValueNoTags + (player.IsRemote ? "" : " (here)")
                + ": score " + stats.score + ", notes " + stats.notesHit + "/" + stats.totalNotes + ", best combo " + stats.combo);
        }
    }
}
