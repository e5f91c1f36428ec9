/*
 * Plays songs on the Gameplay scene with bots and simulated guitar input, driving frames at 60
 * fps, and checks judging, scoring, split-screen cameras, pause and resume, scene changes and HUD
 * state. Each test builds a song folder under a temporary data directory that the constructor
 * points PROGRAM_DATA at, with a fixed 120 BPM, 192-resolution chart. One beat is therefore 0.5 s,
 * tick 768 plays at 2 s, and tick 1152 at 3 s. Dispose undoes the global state tests leave behind:
 * the environment variable, a zero time scale after pausing, and the static
 * VersusScoring.PlayerStats.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// A song played on the "Gameplay" scene the host builds: bots, human input, split screen, pause and the HUD.
public class GameplayTests : IDisposable
{
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    public GameplayTests()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        Time.timeScale = 1f;
        // PlayerStats is static and outlives the test, so it is cleared through reflection for the
        // next test to start without stats.
        typeof(VersusScoring).GetProperty("PlayerStats").SetValue(null, null);
        Directory.Delete(data, true);
    }

    // A song folder: the chart's [ExpertSingle] notes and [Events], with a silent guitar stem of the given length.
    internal SongEntry Song(string notes, string events = "", double seconds = 8, string track = "ExpertSingle")
    {
        // A random folder name lets one test build several songs without collisions.
        string folder = Directory.CreateDirectory(Path.Combine(data, "songs", Path.GetRandomFileName())).FullName;
        File.WriteAllText(Path.Combine(folder, "notes.chart"), "[Song]\n{\n  Name = \"Test\"\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = TS 4\n  0 = B 120000\n}\n"
            + "[Events]\n{\n  0 = E \"section Intro\"\n" + events + "}\n[" + track + "]\n{\n" + notes + "}\n");
        File.WriteAllBytes(Path.Combine(folder, "guitar.wav"), AudioTests.Wav(seconds));
        return SongEntry.FromFolder(folder);
    }

    internal static PlayerProfile Bot => Boot.Profile(Instrument.Guitar, Difficulty.Expert, true);

    internal static PlayerProfile Human => Boot.Profile(Instrument.Guitar, Difficulty.Expert, false);

    internal static GameManager Load(SongEntry song, params PlayerProfile[] profiles)
    {
        Boot.Start(song, profiles);
        SceneManager.LoadScene("Gameplay");
        // One frame lets the loaded scene come up before the game manager is looked up by name.
        Engine.Frame(1f / 60f);
        return GameObject.Find("Game Manager").GetComponent<GameManager>();
    }

    // Frames until the song clock reaches the time (at most a minute of them).
    internal static void RunTo(GameManager game, double songTime)
    {
        // Frames also keep running until the players have spawned, since songTime is compared only
        // after that; 3600 frames is a minute of game time.
        for (int i = 0; i < 3600 && (!game.playersSpawned || game.songTime < songTime); i++)
        {
            Engine.Frame(1f / 60f);
        }
    }

    // Holds exactly these frets (bits 1 green .. 16 orange), and strums on the next frame.
    internal static void Play(int player, int frets, bool strum)
    {
        Player input = ReInput.players.GetPlayer(player);
        for (int action = 0; action < 5; action++)
        {
            // Bit 0 of frets is the first action (green) and bit 4 the fifth, so 1 | 4 holds green
            // and yellow. The frets stay held after the call until the next Play changes them.
            input.SetButton(action, (frets & (1 << action)) != 0);
        }
        // The strum is down for exactly one frame and released afterwards, so each call strums at
        // most once.
        input.SetButton(BaseGuitarPlayer.StrumAction, strum);
        Engine.Frame(1f / 60f);
        input.SetButton(BaseGuitarPlayer.StrumAction, false);
    }

    internal static string Capture(Action run)
    {
        TextWriter console = Console.Out;
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        try
        {
            run();
        }
        finally
        {
            // The console is restored even when the run throws, so later output is not lost into
            // the capture buffer.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Five notes at one per beat from 2 s: green, red, a yellow-blue chord, an open note, and
    /// orange with a 192-tick sustain. That is six gems, which at 50 each plus 25 for the sustain
    /// gives 325.
    /// </summary>
    internal const string FiveNotes = "  768 = N 0 0\n  960 = N 1 0\n  1152 = N 2 0\n  1152 = N 3 0\n  1344 = N 7 0\n  1536 = N 4 192\n";

    [Fact]
    public void ABotPlaysTheSongToItsEndAndTheResultsCarryEveryNote()
    {
        GameManager game = Load(Song(FiveNotes + "  1728 = N 0 192\n  1728 = N 1 0\n  1920 = N 2 0\n"), Bot);

        string output = Capture(() => Program.Run(60 * 30));

        Assert.Equal("EndOfSong", Engine.UnbuiltScene);
        Assert.True(game.songEnded);
        PlayerStats stats = VersusScoring.PlayerStats[0];
        Assert.Equal(7, stats.notesHit);
        Assert.Equal(7, stats.totalNotes);
        Assert.Equal(7, stats.combo);
        // The seven notes have nine gems because of two chords, giving 9 × 50 = 450 base points,
        // plus 25 for each of the two 192-tick sustains.
        Assert.Equal(450 + 25 + 25, stats.score);
        Assert.Equal(450, stats.chartBaseScore);
        Assert.Equal(3, stats.stars);
        string finished = output.Split('\n').Single(line => line.StartsWith("SongFinished "));
        Assert.Contains("groupNotesHit=7 groupNotesMissed=0", finished);
        Assert.Contains("groupFcCount=1 groupScore=500", finished);
        Assert.Contains("scoreDisabled=True stars=3", finished);
        // The presence reaches the Discord client, which keeps it while no Discord runs.
        DiscordRPC.DiscordRpcClient discord = (DiscordRPC.DiscordRpcClient)typeof(DiscordController).GetField("client", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(DiscordController.Instance);
        Assert.Equal("Playing GUITAR Expert", discord.CurrentPresence.State);
    }

    [Fact]
    public void HumanInputIsJudgedWithHoposTapsChordsOpenNotesSustainsAndStarPower()
    {
        // The first two notes lie in star power phrases, the red note carries the force flag (5)
        // and the yellow one the tap flag (6). A green-red chord, an open note, a sustained blue
        // and a final orange follow.
        string notes = "  768 = N 0 0\n  768 = S 2 96\n  960 = N 1 0\n  960 = N 5 0\n  960 = S 2 96\n  1152 = N 2 0\n  1152 = N 6 0\n"
            + "  1344 = N 0 0\n  1344 = N 1 0\n  1536 = N 7 0\n  1728 = N 3 192\n  2112 = N 4 0\n";
        GameManager game = Load(Song(notes), Human);

        RunTo(game, 1.97);
        BasePlayer player = game.players[0];
        // Green is fretted and then strummed just before the 2 s note. Red at 2.5 s is then played
        // without a strum as a hammer-on, which completes the second phrase for 0.5 star power,
        // and star power is activated.
        Play(0, 1, false);
        Play(0, 1, true);
        RunTo(game, 2.47);
        Play(0, 2, false);
        Assert.Equal(0.5f, player.starPower);
        ReInput.players.GetPlayer(0).SetButton(BaseGuitarPlayer.StarPowerAction, true);
        Play(0, 0, false);
        ReInput.players.GetPlayer(0).SetButton(BaseGuitarPlayer.StarPowerAction, false);
        RunTo(game, 2.97);
        Play(0, 4, false);
        RunTo(game, 3.47);
        Play(0, 3, false);
        Play(0, 3, true);
        RunTo(game, 3.97);
        // No fret and a strum plays the open note. Blue is strummed for the sustain, and the final
        // strum at 5.75 s with nothing held against the orange note counts as an overstrum and
        // breaks the combo.
        Play(0, 0, true);
        RunTo(game, 4.47);
        Play(0, 8, false);
        Play(0, 8, true);
        RunTo(game, 5.1);
        Play(0, 0, false);
        RunTo(game, 5.75);
        Play(0, 0, true);

        Assert.True(player.isStarPowerActive);
        Assert.Equal(1, player.starPowerActivations);
        Assert.Equal(6, player.notesHitCount);
        Assert.Equal(6, player.highestCombo);
        Assert.Equal(0, player.combo);
        Assert.Equal(1, player.overstrums);
        // The first two notes score 50 each at the base rate. While star power is active the rest
        // count double: the tap, the two-gem chord, the open note, the blue note and its 25
        // sustain points.
        Assert.Equal(50 + 50 + 2 * (50 + 100 + 50 + 50 + 25), player.score);
    }

    [Fact]
    public void ThreeLocalPlayersGetSplitScreenCamerasAndTheirOwnResults()
    {
        GameManager game = Load(Song(FiveNotes), Bot, Bot, Human);
        RunTo(game, 0);

        double[] viewports = game.players.Take(3).Select(p => Math.Round(p.transform.Find("Camera").GetComponent<Camera>().rect.x, 3)).ToArray();
        // Three viewports sit left, centre and right of the screen, and the unused fourth slot has
        // no player.
        Assert.Equal(new[] { -0.67, 0, 0.67 }, viewports);
        Assert.Null(game.players[3]);
        Program.Run(60 * 30);

        Assert.Equal("EndOfSong", Engine.UnbuiltScene);
        Assert.Equal(new[] { 5, 5, 0 }, VersusScoring.PlayerStats.Take(3).Select(s => s.notesHit));
        Assert.Equal(new[] { 325, 325, 0 }, VersusScoring.PlayerStats.Take(3).Select(s => s.score));
        Assert.Equal(650, VersusScoring.TeamScore);
    }

    // A frame at 120 BPM moves 6.4 ticks of a 768-tick measure; the drums and pad screens come without a fade.
    [Fact]
    public void TheTickProgressIsAShareOfAMeasureAndTheDrumsAndPadScreensComeAtOnce()
    {
        foreach (string scene in new[] { "Drums", "SelectPad" })
        {
            // A fresh game is loaded for each scene, because leaving ends the previous one.
            GameManager game = Load(Song(FiveNotes), Bot);
            RunTo(game, 1);
            Assert.InRange(game.GetTickProgress(), 6f / 768, 7f / 768);
            if (scene == "Drums")
            {
                game.LeaveToDrumsScreen();
            }
            else
            {
                game.LeaveToPadScreen();
            }
            // Two frames are enough, so neither screen change waits for a fade.
            Engine.Frames(2, 1f / 60f);
            Assert.Equal(scene, Engine.UnbuiltScene);
        }
    }

    [Fact]
    public void PausingStopsTheSongAndResumingRewindsItOneAndAHalfSeconds()
    {
        GameManager game = Load(Song(FiveNotes), Bot);
        RunTo(game, 3);
        // Button 16 on player one opens the pause menu. Sixty paused frames must leave songTime
        // exactly where it stopped.
        ReInput.players.GetPlayer(0).SetButton(16, true);
        Engine.Frame(1f / 60f);
        ReInput.players.GetPlayer(0).SetButton(16, false);
        double pausedAt = game.songTime;

        Engine.Frames(60, 1f / 60f);
        Assert.True(game.isPaused);
        Assert.Equal(0f, Time.timeScale);
        Assert.False(BassAudioManager.instance.isPlaying);
        Assert.True(GameObject.Find("Pause Menu").activeSelf);
        Assert.Equal(pausedAt, game.songTime);

        ReInput.players.GetPlayer(0).SetButton(BaseMenu.SubmitAction, true);
        Engine.Frame(1f / 60f);
        ReInput.players.GetPlayer(0).SetButton(BaseMenu.SubmitAction, false);
        Engine.Frames(50, 1f / 60f);
        Assert.Null(GameObject.Find("Pause Menu"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(game.isPaused);
        Assert.True(BassAudioManager.instance.isPlaying);
        // Fifty frames after resuming, the song is still 1.2 to 1.5 seconds behind where it
        // paused. The bot then still hits all five notes.
        Assert.InRange(game.songTime, pausedAt - 1.5, pausedAt - 1.2);
        Program.Run(60 * 30);
        Assert.Equal(5, VersusScoring.PlayerStats[0].notesHit);
    }

    [Fact]
    public void TheHudFollowsTheSong()
    {
        // A solo covers the three notes from 2 s to 2.5 s, and the last note sits at tick 5376, 14
        // s, leaving a long empty stretch in a 16-second song.
        string notes = "  768 = N 0 0\n  768 = E solo\n  864 = N 1 0\n  960 = N 2 0\n  960 = E soloend\n  5376 = N 3 0\n";
        GlobalVariables globals = Boot.Start(Song(notes, "", 16), Bot, Human);
        globals.gameMode = GameMode.TEAM_VERSUS;
        globals.playMode = 2;
        SceneManager.LoadScene("Gameplay");
        Engine.Frame(1f / 60f);
        GameManager game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        StarProgress stars = UnityEngine.Object.FindObjectOfType<StarProgress>();

        RunTo(game, 2.7);
        Assert.Equal(300, game.players[0].challengeScore);
        Assert.Equal(Localization.Instance.TranslateText("Perfect Solo!"), game.players[0].GetComponentInChildren<UnityEngine.UI.Text>().text);
        RunTo(game, 6);
        Countdown countdown = game.players[0].GetComponentInChildren<Countdown>();
        Assert.True(countdown.isCounting);
        Assert.Equal("7", countdown.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
        Assert.Same(stars.Frames[1], stars.HeadRenderer.sprite);
        // At 6 s of a 16-second song, progress is 37.5%, inside the asserted range.
        Assert.InRange(GlobalVariables.progress, 35, 40);
        Assert.NotEqual(0f, GameObject.Find("Needle").transform.rotation.z);
    }

    // Strums (or, without strum, just frets) the frets at the song time.
    private static void At(GameManager game, double time, int frets, bool strum = true)
    {
        RunTo(game, time);
        Play(0, frets, false);
        if (strum)
        {
            // The frets are pressed on one frame and strummed on the next, as two separate Play
            // calls.
            Play(0, frets, true);
        }
    }

    [Fact]
    public void ANoteCountsOnlyInsideItsHitWindow()
    {
        GameManager game = Load(Song("  768 = N 0 0\n  1152 = N 1 0\n"), Human);
        // The note at 2 s is strummed 0.12 s early, which is outside its window and counts as an
        // overstrum. At 0.07 s early it hits. The note at 3 s is strummed 0.1 s late, which misses
        // it and is a second overstrum.
        At(game, 1.88, 1);
        At(game, 1.93, 1);
        At(game, 3.1, 2);
        BasePlayer player = game.players[0];

        Assert.Equal(1, player.notesHitCount);
        Assert.Equal(2, player.overstrums);
        Assert.True(game.Chart != null && player.notes[1].IsMissing);
    }

    [Fact]
    public void AHopoIsPlayedWithoutAStrumOnlyAfterAHitAndATapAlways()
    {
        GameManager game = Load(Song("  768 = N 1 0\n  768 = N 5 0\n  1152 = N 2 0\n  1152 = N 6 0\n  1344 = N 3 0\n  1344 = N 5 0\n"), Human);
        // The forced note at 2 s is the first note, so fretting it without a strum does not count
        // because no hit precedes it. The tap at 3 s and the forced note at 3.5 s after that hit
        // both count without strumming.
        At(game, 1.97, 2, false);
        At(game, 2.97, 4, false);
        At(game, 3.47, 8, false);
        BasePlayer player = game.players[0];

        Assert.True(player.notes[0].IsMissing);
        Assert.Equal(2, player.notesHitCount);
        Assert.Equal(0, player.overstrums);
    }

    [Fact]
    public void AStrummedChordNeedsExactlyItsFretsAndASingleNoteMayHaveLowerFretsHeld()
    {
        GameManager game = Load(Song("  768 = N 0 0\n  768 = N 1 0\n  1152 = N 0 0\n  1152 = N 1 0\n  1536 = N 2 0\n"), Human);
        // Green, red and yellow held against the green-red chord is an overstrum. The exact pair
        // hits the chord, and green held below a single yellow note still hits it.
        At(game, 1.97, 1 | 2 | 4);
        At(game, 2.97, 1 | 2);
        At(game, 3.97, 1 | 4);
        BasePlayer player = game.players[0];

        Assert.Equal(1, player.overstrums);
        Assert.Equal(2, player.notesHitCount);
    }

    [Fact]
    public void AnOpenNoteIsStrummedWithNoFretHeld()
    {
        GameManager game = Load(Song("  768 = N 7 0\n  1152 = N 7 0\n"), Human);
        // Holding green while strumming the open note misses it; strumming with nothing held hits
        // the second.
        At(game, 1.97, 1);
        At(game, 2.97, 0);
        BasePlayer player = game.players[0];

        Assert.True(player.notes[0].IsMissing);
        Assert.Equal(1, player.notesHitCount);
    }

    [Fact]
    public void LettingASustainGoEarlyEndsItsPointsButNotTheCombo()
    {
        // The blue sustain runs 384 ticks, from 2 s to 3 s. Releasing at 2.5 s keeps about half of
        // it, around 25 points on top of the 50 for the note, and scores nothing after that.
        GameManager game = Load(Song("  768 = N 3 384\n"), Human);
        At(game, 1.97, 8);
        RunTo(game, 2.5);
        Play(0, 0, false);
        BasePlayer player = game.players[0];
        int score = player.score;
        RunTo(game, 3.5);

        Assert.False(player.playbackActive);
        Assert.InRange(score, 50 + 24, 50 + 26);
        Assert.Equal(score, player.score);
        Assert.Equal(1, player.combo);
    }

    [Fact]
    public void TheMultiplierRisesEveryTenNotesAndStarPowerNeedsHalfABar()
    {
        // Eleven green notes a quarter second apart, with a star power phrase covering only the
        // first of them.
        string notes = "  768 = S 2 96\n" + string.Concat(Enumerable.Range(0, 11).Select(i => "  " + (768 + 96 * i) + " = N 0 0\n"));
        GameManager game = Load(Song(notes), Human);
        for (int i = 0; i < 11; i++)
        {
            At(game, 1.97 + 0.25 * i, 1);
        }
        BasePlayer player = game.players[0];
        ReInput.players.GetPlayer(0).SetButton(BaseGuitarPlayer.StarPowerAction, true);
        Engine.Frame(1f / 60f);

        Assert.Equal(11, player.combo);
        Assert.Equal(2, player.Multiplier);
        // The multiplier reaches 2 at a combo of 10, so notes 10 and 11 score double: 9 × 50 + 2 ×
        // 2 × 50.
        Assert.Equal(9 * 50 + 2 * 2 * 50, player.score);
        // One phrase gives 0.25, which is less than the 0.5 that was enough to activate in the
        // earlier test, so pressing star power does nothing.
        Assert.Equal(0.25f, player.starPower);
        Assert.False(player.isStarPowerActive);
    }

    [Fact]
    public void TeamTotalsCanBeRefreshedBeforeAnyPlayerIsScored()
    {
        Boot.Start(Song(FiveNotes), Bot);
        // With the stats cleared, refreshing the totals creates four empty entries and a team
        // score of 0 instead of failing.
        typeof(VersusScoring).GetProperty("PlayerStats").SetValue(null, null);

        VersusScoring.RefreshTeamTotals();

        Assert.Equal(0, VersusScoring.TeamScore);
        Assert.Equal(4, VersusScoring.PlayerStats.Length);
    }
}
