using System;
using System.Globalization;
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: does the engine's part for a command, then runs frames until the game asks for a scene this host does
// not build, whose name it prints.
public static class Program
{
    private static readonly string[] Instruments = { "guitar", "bass", "rhythm", "keys", "ghl", "ghlbass", "drums", "prodrums" };

    private static readonly string[] Difficulties = { "expert", "hard", "medium", "easy" };

    private const string Usage = "usage: play <songs folder> [--song N] [--instrument guitar|bass|rhythm|keys|ghl|ghlbass|drums|prodrums] [--difficulty expert|hard|medium|easy] [--players N] [--practice [--section N]]\n       online <address:port> [--name N] [--songs <folder>]\n       pong\n       calibrate [--offset MS]";

    public static int Main(string[] args)
    {
        if (args.Length >= 2 && args[0] == "online")
        {
            return OnlineCommand.Run(args);
        }
        string name = Option(args, "--instrument", "guitar").ToLowerInvariant();
        string level = Option(args, "--difficulty", "expert").ToLowerInvariant();
        if (!int.TryParse(Option(args, "--song", "0"), out int song) || !int.TryParse(Option(args, "--players", "1"), out int players)
            || !int.TryParse(Option(args, "--section", "0"), out int section) || !Instruments.Contains(name) || !Difficulties.Contains(level)
            || !double.TryParse(Option(args, "--offset", "40.5"), NumberStyles.Float, CultureInfo.InvariantCulture, out double offset))
        {
            Console.Error.WriteLine(Usage);
            return 1;
        }
        if (args.Length == 1 && args[0] == "pong")
        {
            Boot.Start(null);
            PongersGame game = PongScene.Build();
            string scene = Run(60 * 60 * 30);
            Console.WriteLine(game.Player1ScoreText.text + " - " + game.Player2ScoreText.text + ": " + game.ResultText.text.Replace('\n', ' '));
            return Finish(scene);
        }
        if (args.Length >= 1 && args[0] == "calibrate")
        {
            return Finish(Calibrate(offset / 1000d));
        }
        if (args.Length < 2 || args[0] != "play" || !Directory.Exists(args[1]))
        {
            Console.Error.WriteLine(Usage);
            return 2;
        }
        Environment.SetEnvironmentVariable("PROGRAM_DATA", Environment.GetEnvironmentVariable("PROGRAM_DATA") ?? Path.GetFullPath("data"));
        Settings.Load();
        SongScanner.Scan(args[1]);
        if (song < 0 || song >= SongLibrary.AllSongs.Count)
        {
            Console.Error.WriteLine("No song " + song + " in " + args[1] + " (" + SongLibrary.AllSongs.Count + " found).");
            return 1;
        }
        Instrument instrument = Enum.Parse<Instrument>(name == "ghl" ? "GHLGuitar" : name, true);
        Difficulty difficulty = Enum.Parse<Difficulty>(level, true);
        GlobalVariables globals = Boot.Start(SongLibrary.AllSongs[song], Enumerable.Range(0, Math.Clamp(players, 1, 4)).Select(i => Boot.Profile(instrument, difficulty, true)).ToArray());
        globals.isPracticeEnabled = args.Contains("--practice");
        SceneManager.LoadScene("Gameplay");
        return Finish(globals.isPracticeEnabled ? Practice(section) : Run(60 * 60 * 30));
    }

    // A practice run: the menu player chooses one section on the practice overlay, the bot plays it until its range has
    // looped three times, and the menu player quits from the pause menu.
    private static string Practice(int section)
    {
        Run(30);
        for (int i = 0; i < section; i++)
        {
            Press(BaseMenu.DownAction);
        }
        Press(BaseMenu.SubmitAction);
        Press(BaseMenu.SubmitAction);
        GameManager game = GameManager.instance;
        for (int loops = 0, frames = 0; loops < 3 && frames < 60 * 60 * 30; frames++)
        {
            double last = game.songTime;
            Engine.Frame(1f / 60f);
            loops += last > 0 && game.songTime < last - 1 ? 1 : 0;
        }
        Press(16);
        Run(3);
        Press(BaseMenu.UpAction);
        Press(BaseMenu.SubmitAction);
        Press(BaseMenu.SubmitAction);
        return Run(60);
    }

    // A calibration run: the menu player starts it, taps each click the offset late, goes on to the video step with
    // green, taps each beat mark the offset late there too, then returns to the main menu with green.
    private static string Calibrate(double offset)
    {
        Settings.Load();
        Boot.Start(null, Boot.Profile(Instrument.Guitar, Difficulty.Expert, false));
        CalibrationScene.Register();
        SceneManager.LoadScene("Calibration");
        Run(30);
        Press(BaseMenu.SubmitAction);
        Calibrator calibrator = UnityEngine.Object.FindObjectOfType<Calibrator>();
        TapBeats(calibrator, offset);
        Console.WriteLine("Audio calibration: " + SettingsController.AudioCalibration.CurrentValue + " ms");
        Press(BaseMenu.SubmitAction);
        TapBeats(calibrator, offset);
        Console.WriteLine("Video calibration: " + SettingsController.VideoCalibration.CurrentValue + " ms");
        Press(BaseMenu.SubmitAction);
        return Run(60);
    }

    // Taps (a button held for one frame) each beat of the calibrator this many seconds after it, then runs frames until
    // the calibrator's step is over.
    public static void TapBeats(Calibrator calibrator, double offset)
    {
        Rewired.Player input = GlobalVariables.instance.menuPlayer.rewiredPlayer;
        Engine.Frame(1f / 60f);
        foreach (BeatMark beat in calibrator.Beats.ToList())
        {
            while (calibrator.SongPosition + 1f / 60f < beat.BeatTime + offset)
            {
                Engine.Frame(1f / 60f);
            }
            input.SetButton(BaseMenu.SubmitAction, true);
            Engine.Frame((float)(beat.BeatTime + offset - calibrator.SongPosition));
            input.SetButton(BaseMenu.SubmitAction, false);
            Engine.Frame(1f / 60f);
        }
        Run(60 * 2);
    }

    // A press of the menu player's button, held for a frame.
    private static void Press(int action)
    {
        Rewired.Player input = GlobalVariables.instance.menuPlayer.rewiredPlayer;
        input.SetButton(action, true);
        Engine.Frame(1f / 60f);
        input.SetButton(action, false);
        Engine.Frame(1f / 60f);
    }

    private static int Finish(string scene)
    {
        Console.WriteLine(scene ?? "No scene change after 30 minutes.");
        return scene != null ? 0 : 1;
    }

    // Frames at 60 a second until the game asks for a scene that is not built here (at most `frames` of them).
    public static string Run(int frames)
    {
        for (int i = 0; i < frames && Engine.UnbuiltScene == null; i++)
        {
            Engine.Frame(1f / 60f);
        }
        return Engine.UnbuiltScene;
    }

    internal static string Option(string[] args, string name, string fallback)
    {
        int index = Array.IndexOf(args, name);
        return index >= 0 && index + 1 < args.Length ? args[index + 1] : fallback;
    }
}
