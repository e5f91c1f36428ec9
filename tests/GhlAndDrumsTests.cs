/*
 * Builds tiny one-section charts in a temporary data folder, loads them onto the Gameplay scene
 * for six-fret guitar or drums profiles, and drives the players either as bots or through
 * simulated Rewired button and axis input on player 0. Each test writes a chart with Song and
 * Chart, loads it with GameplayTests.Load, then advances the song with RunTo, Strum, Hit or
 * Program.Run before checking counts, scores, stem volumes or private fields. The PROGRAM_DATA
 * variable points the program at the temporary folder for the whole test, and Dispose clears it
 * along with the static VersusScoring.PlayerStats.
 */
using System;
using System.IO;
using System.Linq;
using Rewired;
using StrikeCore;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The 6-fret (GHL) and drums players on the "Gameplay" scene the host builds: bots, human frets and pads, velocity,
// dynamics, fills, lanes, freestyle sounds and the drum stem.
public class GhlAndDrumsTests : IDisposable
{
    /// <summary>
    /// A fresh temporary directory per test instance, so songs and settings written by one test
    /// cannot be read by another.
    /// </summary>
    private readonly string data = Directory.CreateTempSubdirectory().FullName;

    public GhlAndDrumsTests()
    {
        // Set in the constructor so it is already in place before any song is written or loaded.
        Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
    }

    public void Dispose()
    {
        Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
        // PlayerStats is static and is set through reflection rather than through a public setter;
        // clearing it stops one test's end-of-song stats from reaching the next test's assertions.
        typeof(VersusScoring).GetProperty("PlayerStats").SetValue(null, null);
        Directory.Delete(data, true);
    }

    // A song folder with one chart section (e.g. "ExpertDrums") and silent stems.
    internal SongEntry Song(string track, string notes, params string[] stems)
    {
        // A random folder name lets one test load several songs without them overwriting each
        // other.
        string folder = Directory.CreateDirectory(Path.Combine(data, "songs", Path.GetRandomFileName())).FullName;
        // Resolution 192 at 120 BPM gives 384 ticks a second, which is where the helpers' tick 768
        // = 2 s comes from.
        File.WriteAllText(Path.Combine(folder, "notes.chart"), "[Song]\n{\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = TS 4\n  0 = B 120000\n}\n"
            + "[Events]\n{\n}\n[" + track + "]\n{\n" + notes + "}\n");
        // Without named stems a single "song" stem is written, so every song has at least one
        // audio file.
        foreach (string stem in stems.Length > 0 ? stems : new[] { "song" })
        {
            File.WriteAllBytes(Path.Combine(folder, stem + ".wav"), AudioTests.Wav(8));
        }
        return SongEntry.FromFolder(folder);
    }

    // Chart events, each "tick event" (a tick is 1/384 s, tick 768 is at 2 s), or "tick note" for "tick = N note 0".
    internal static string Chart(params string[] events)
    {
        // An event with exactly one space is taken as a plain note, so "864 4" becomes "  864 = N
        // 4 0". Any other event keeps everything after its first space, so "768 S 2 1" becomes "
        // 768 = S 2 1".
        return string.Concat(events.Select(e => "  " + e.Split(' ')[0] + " = " + (e.Count(c => c == ' ') == 1 ? "N " + e.Split(' ')[1] + " 0" : e.Substring(e.IndexOf(' ') + 1)) + "\n"));
    }

    private static PlayerProfile Profile(Instrument instrument, bool bot)
    {
        return Boot.Profile(instrument, Difficulty.Expert, bot);
    }

    /// <summary>
    /// Every helper drives Rewired player 0, so all the tests in this class play as the first
    /// player.
    /// </summary>
    private static Player Input => ReInput.players.GetPlayer(0);

    // Holds exactly these frets (B1 B2 B3 W1 W2 W3 as bits 1 to 32) at the song time, then strums.
    private static void Strum(GameManager game, double time, int frets)
    {
        // Stops 0.04 s before the target so that the two frames below land the strum on the note's
        // time.
        GameplayTests.RunTo(game, time - 0.04);
        // Bit i of frets selects actions[i], so frets 4 | 32 holds actions 2 and 24.
        int[] actions = { 0, 1, 2, 3, 4, 24 };
        for (int i = 0; i < actions.Length; i++)
        {
            // All six buttons are written on every call, so frets from an earlier strum are
            // released here rather than at the end of this method.
            Input.SetButton(actions[i], (frets & (1 << i)) != 0);
        }
        // The frets are held for one frame before the strum goes down, so they are already
        // registered when the strum is read.
        Engine.Frame(1f / 60f);
        Input.SetButton(BaseGuitarPlayer.StrumAction, true);
        Engine.Frame(1f / 60f);
        Input.SetButton(BaseGuitarPlayer.StrumAction, false);
    }

    // Hits the buttons (with these velocity axes) at the song time for one frame.
    private static void Hit(GameManager game, double time, int[] actions, float velocity = 0f)
    {
        // Stops 0.03 s early so that the press frame falls inside the hit window around the target
        // time.
        GameplayTests.RunTo(game, time - 0.03);
        foreach (int action in actions)
        {
            Input.SetButton(action, true);
            // The axis carries the hit's velocity. With the default 0 a hit has no velocity on its
            // axis.
            Input.SetAxis(action, velocity);
        }
        // The buttons stay down for exactly one frame and are released for the next, so each call
        // makes one fresh press.
        Engine.Frame(1f / 60f);
        foreach (int action in actions)
        {
            Input.SetButton(action, false);
        }
        Engine.Frame(1f / 60f);
    }

    // Drum actions: pads (controller) green 0, red 1, yellow 2, blue 3; pad and cymbal flags 40 and 41; kick 4;
    // cymbals from a velocity device 37 (yellow) to 39 (green).
    private const int Green = 0, Red = 1, Yellow = 2, Blue = 3, Kick = 4, PadFlag = 40, CymbalFlag = 41, YellowCymbal = 37;

    [Fact]
    public void ABotPlaysASixFretChartToItsEnd()
    {
        // Eight gems at six distinct ticks: 960 and 1344 each carry two gems.
        string notes = Chart("768 0", "864 4", "960 2", "960 8", "1056 7", "1152 3", "1344 1", "1344 4");
        GameManager game = GameplayTests.Load(Song("ExpertGHLGuitar", notes, "guitar"), Profile(Instrument.GHLGuitar, true));

        // Runs long enough after the last note at tick 1344 (3.5 s) for the chart to finish and
        // the EndOfSong scene to be requested.
        Program.Run(60 * 30);

        Assert.Equal("EndOfSong", Engine.UnbuiltScene);
        Assert.IsType<GHLPlayer>(game.players[0]);
        PlayerStats stats = VersusScoring.PlayerStats[0];
        // Notes, hits and combo count chords (6), while the score counts gems: 8 gems at 50 each
        // make 400.
        Assert.Equal(6, stats.totalNotes);
        Assert.Equal(6, stats.notesHit);
        Assert.Equal(6, stats.combo);
        Assert.Equal(50 * 8, stats.score);
    }

    [Theory]
    [InlineData(Instrument.ProDrums, "768 0,768 1,864 2,864 66,960 3,960 67,1056 4,1056 68,1152 0,1152 2,1248 3,1344 4")]
    [InlineData(Instrument.Drums, "768 0,768 1,864 2,960 3,1056 4,1152 5,1152 0,1248 2,1344 1")]
    public void ABotPlaysADrumsChartToItsEnd(Instrument instrument, string chart)
    {
        string[] notes = chart.Split(',');
        // Only events numbered below 32 are counted as playable notes. In the ProDrums case, 66,
        // 67 and 68 are left out, which leaves 9 of 12 events.
        int count = notes.Count(n => int.Parse(n.Split(' ')[1]) < 32);
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart(notes), "drums", "song"), Profile(instrument, true));

        Program.Run(60 * 30);

        Assert.Equal("EndOfSong", Engine.UnbuiltScene);
        Assert.IsType<DrumsPlayer>(game.players[0]);
        PlayerStats stats = VersusScoring.PlayerStats[0];
        Assert.Equal(count, stats.totalNotes);
        Assert.Equal(count, stats.notesHit);
        Assert.Equal(count, stats.combo);
        // Here the combo equals the gem count, because the expected combo is count rather than the
        // number of distinct ticks.
        Assert.Equal(50 * count, stats.score);
    }

    [Fact]
    public void HumanSixFretInputIsJudgedWithBlackWhiteBarChordsOpenNotesAndLefty()
    {
        string notes = Chart("768 3", "1152 1", "1536 2", "1536 8", "1920 7", "2304 4", "2688 1");
        GameManager game = GameplayTests.Load(Song("ExpertGHLGuitar", notes), Profile(Instrument.GHLGuitar, false));
        // RunTo(0) lets the scene finish loading so that players[0] exists before any input is
        // simulated.
        GameplayTests.RunTo(game, 0);
        BasePlayer player = game.players[0];

        // One strum per note at 2, 3, 4, 5, 6 and 7 s, matching ticks 768 to 2688, which are 384
        // apart.
        Strum(game, 2, 1);
        Strum(game, 3, 16);
        Strum(game, 4, 4 | 32);
        // After the chord strum, the last hit effect records only fret mask 4, not the full 4 | 32
        // that was held.
        Assert.Equal(4, game.noteAnimator.effects.Last().frets);
        Strum(game, 5, 0);
        Strum(game, 6, 2);
        Strum(game, 7, 8);

        Assert.Equal(5, player.notesHitCount);
        Assert.Equal(1, player.overstrums);
        // Six scored gems at 50 each: the five hits include the two-gem chord at 4 s.
        Assert.Equal(50 * 6, player.score);

        PlayerProfile lefty = Profile(Instrument.GHLGuitar, false);
        // A new BoolGameSetting replaces the profile's lefty setting, so flipping it does not
        // touch a shared setting object.
        lefty.leftyFlip = new BoolGameSetting(null, "lefty_flip", true);
        game = GameplayTests.Load(Song("ExpertGHLGuitar", Chart("768 0", "1152 8")), lefty);
        Strum(game, 2, 1);
        Strum(game, 3, 32);

        // With lefty on, the loaded notes keep fret masks 1 and 32, and the unchanged strums of 1
        // and 32 still hit both of them.
        Assert.Equal(new ushort[] { 1, 32 }, game.players[0].notes.Select(n => n.FretMask));
        Assert.Equal(2, game.players[0].notesHitCount);
    }

    [Fact]
    public void GhlFretsOfALowerColumnMayBeHeldWithASingleNoteButNotTheOtherRowOrAHigherColumnOrInStrictFretting()
    {
        string notes = Chart("768 4", "1152 1", "1536 3", "1920 2", "2304 4");
        GameManager game = GameplayTests.Load(Song("ExpertGHLGuitar", notes), Profile(Instrument.GHLGuitar, false));
        GameplayTests.RunTo(game, 0);
        BaseGuitarPlayer player = (BaseGuitarPlayer)game.players[0];

        // Each strum pairs one chart note with a test of the held-fret rule: the first four vary
        // which extra fret is held, and the last repeats the first with strict fretting on.
        Strum(game, 2, 2 | 8);
        Strum(game, 3, 16 | 2);
        Strum(game, 4, 1 | 2);
        Strum(game, 5, 32 | 1 | 16);
        // Set on the live player between strums, so only the last strum is judged strictly.
        player.strictFretting = true;
        Strum(game, 6, 2 | 8);

        Assert.Equal(2, player.notesHitCount);
        Assert.Equal(3, player.overstrums);
    }

    [Fact]
    public void HumanDrumHitsAreJudgedTomAgainstCymbalWithTheKickAndAFillActivatesStarPower()
    {
        // Each two-space event (the S lines) is written as written. The S 64 at tick 1920 is the
        // one event the test then treats as a fill.
        string notes = Chart("768 S 2 1", "768 1", "1152 S 2 1", "1152 2", "1152 66", "1536 2", "1920 S 64 384", "2304 0", "2688 3");
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, false));
        GameplayTests.RunTo(game, 0);
        DrumsPlayer player = (DrumsPlayer)game.players[0];
        // Set directly on the live player before any hit is simulated.
        player.eagerPlayerTimeEnable = true;

        Hit(game, 2, new[] { Red, PadFlag });
        Hit(game, 3, new[] { Yellow, CymbalFlag });
        // Star power stands at 0.5 after the first two hits (2 s and 3 s), each inside one of the
        // two short S phrases at ticks 768 and 1152.
        Assert.Equal(0.5f, player.starPower);
        // The hit at 4 s pairs with note 1536 2. The 5 s note (tick 1920) lies inside the fill and
        // is not hit.
        Hit(game, 4, new[] { Yellow, CymbalFlag });
        // The kick at 6 s is the hit that activates star power, as the following assertion checks.
        Hit(game, 6, new[] { Kick });
        Assert.True(player.isStarPowerActive);
        Hit(game, 7, new[] { Blue });

        Assert.True(player.DrumFills.Single().IsActive);
        Assert.Equal(1, player.starPowerActivations);
        Assert.Equal(4, player.notesHitCount);
        Assert.Equal(1, player.overstrums);
        Assert.Equal(2, player.combo);
        // The last two notes score 100 each because star power is active from the kick onward.
        Assert.Equal(50 + 50 + 100 + 100, player.score);
    }

    [Fact]
    public void VelocityAxesGiveGhostsAndAccentsAgainstTheProfilesThreshold()
    {
        string notes = Chart("768 1", "768 40", "1152 2", "1152 66", "1152 35", "1536 3", "1536 42", "1920 4");
        PlayerProfile profile = Profile(Instrument.ProDrums, false);
        // Device 0 and threshold 50 are set before loading, so the player reads velocities from
        // these settings from the start.
        profile.midiDevice.CurrentValue = 0;
        profile.dynamicsThreshold.CurrentValue = 50;
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), profile);
        GameplayTests.RunTo(game, 0);
        DrumsPlayer player = (DrumsPlayer)game.players[0];

        Hit(game, 2, new[] { Red }, 0.6f);
        // 37 is the yellow cymbal action from the velocity device, hit at full velocity.
        Hit(game, 3, new[] { YellowCymbal }, 1f);
        Hit(game, 4, new[] { Blue }, 1f);
        Hit(game, 5, new[] { Green }, 0.7f);

        Assert.Equal(4, player.notesHitCount);
        // Of the four velocity hits, exactly one adds to tapScore and one to strumScore, while all
        // four still count as hits.
        Assert.Equal(1, player.tapScore);
        Assert.Equal(1, player.strumScore);
        Assert.Equal(0, player.overstrums);
    }

    [Fact]
    public void APadHitBetweenNotesPlaysAFreestyleSample()
    {
        // The sample must exist before Boot.Start and ReloadBass, so that the freestyle snare is
        // found when the audio is loaded.
        string snares = Directory.CreateDirectory(Path.Combine(data, "Sounds", "FreestyleDrums", "Snare")).FullName;
        File.WriteAllBytes(Path.Combine(snares, "Snare 1 1.wav"), AudioTests.Wav(0.5));
        Boot.Start(Song("ExpertDrums", Chart("768 1", "2304 1")), Profile(Instrument.Drums, false));
        BassAudioManager.instance.ReloadBass();
        // The scene is loaded by hand here instead of through GameplayTests.Load, with the same
        // single frame to build it.
        SceneManager.LoadScene("Gameplay");
        Engine.Frame(1f / 60f);
        GameManager game = GameObject.Find("Game Manager").GetComponent<GameManager>();
        // The sample handle of the snare effect at velocity 127; its channel list shows whether a
        // freestyle snare is sounding.
        int sample = GameAudioManager.GetSoundEffect(SoundID.FreestyleSnare, 127).sampleHandle;

        Hit(game, 2, new[] { Red });
        // A hit on the note at 2 s is judged as a note and starts no freestyle channel.
        Assert.Empty(AudioEngine.SampleGetChannels(sample));
        // At 4 s there is no note (the next one is at tick 2304, which is 6 s), so this hit plays
        // the freestyle snare and is not an overstrum.
        Hit(game, 4, new[] { Red });

        Assert.Equal(PlaybackState.Playing, AudioEngine.IsActive(Assert.Single(AudioEngine.SampleGetChannels(sample))));
        Assert.Equal(0, game.players[0].overstrums);
        Assert.Equal(1, game.players[0].combo);
    }

    [Fact]
    public void CymbalsFoldIntoPadsWhenNotPro()
    {
        string notes = Chart("768 1", "1152 2", "1152 66", "1536 4", "1536 68");
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.Drums, false));

        Hit(game, 2, new[] { Red });
        Hit(game, 3, new[] { Yellow, CymbalFlag });
        Hit(game, 4, new[] { Green, PadFlag });

        // Only three notes exist, one per tick; the events 66 and 68 add no notes, and hits with
        // pad or cymbal flags still land.
        Assert.Equal(new ushort[] { 1, 2, 8 }, game.players[0].notes.Select(n => n.FretMask));
        Assert.Equal(3, game.players[0].notesHitCount);
    }

    [Fact]
    public void ALeftyDrummerHitsTheMirroredPads()
    {
        PlayerProfile profile = Profile(Instrument.ProDrums, false);
        profile.leftyFlip = new BoolGameSetting(null, "lefty_flip", true);
        // The chart's pads 4 and 2 are reached by the opposite-side actions Red and Blue.
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart("768 4", "1152 2")), profile);

        Hit(game, 2, new[] { Red });
        Hit(game, 3, new[] { Blue });

        Assert.Equal(2, game.players[0].notesHitCount);
    }

    // ReadDrumInput, the drums' other input reader, gives each hit (none, a pad, the kick, a cymbal, modifier chords)
    // the lanes and velocities that the frame's reader gives it.
    [Theory]
    [InlineData(Instrument.Drums, false, -1)]
    [InlineData(Instrument.ProDrums, true, -1)]
    [InlineData(Instrument.ProDrums, true, 0)]
    public void TheOtherDrumReaderRegistersTheLanesOfTheFramesReader(Instrument instrument, bool lefty, int device)
    {
        PlayerProfile profile = Profile(instrument, false);
        profile.leftyFlip = new BoolGameSetting(null, "lefty_flip", lefty);
        profile.midiDevice.CurrentValue = device;
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart("1536 1")), profile);
        GameplayTests.RunTo(game, 0);
        DrumsPlayer player = (DrumsPlayer)game.players[0];
        // Flags for private instance members, used to read laneVelocities and to reach
        // ReadDrumInput.
        System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        System.Reflection.FieldInfo velocities = typeof(DrumsPlayer).GetField("laneVelocities", own);
        int[][] hits = { new int[0], new[] { Green }, new[] { Red }, new[] { Yellow }, new[] { Blue }, new[] { Kick }, new[] { 37, 38, 39 },
            new[] { Yellow, CymbalFlag }, new[] { Blue, Green, CymbalFlag }, new[] { Red, Yellow, PadFlag, CymbalFlag, 42 },
            new[] { Blue, Green, PadFlag, CymbalFlag, 43 }, new[] { Red, Green, PadFlag, CymbalFlag }, new[] { Green, PadFlag, CymbalFlag } };

        foreach (int[] hit in hits)
        {
            // Every action of the hit gets the same 0.8 velocity, including the modifier actions
            // 42 and 43.
            Array.ForEach(hit, a => { Input.SetButton(a, true); Input.SetAxis(a, 0.8f); });
            Engine.Frame(1f / 60f);
            (ushort, object) frame = (player.inputBits, velocities.GetValue(player));
            // Zeroing the held tracker makes ReadDrumInput treat the still-held buttons as new
            // presses, just as the frame's reader did.
            typeof(DrumsPlayer).GetField("inputHeldTracker", own).SetValue(player, (ushort)0);
            typeof(DrumsPlayer).GetMethod("ReadDrumInput", own).Invoke(player, null);
            Assert.Equal(frame, (player.inputBits, velocities.GetValue(player)));
            // Releasing and running a frame clears the hit before the next combination is pressed.
            Array.ForEach(hit, a => Input.SetButton(a, false));
            Engine.Frame(1f / 60f);
        }
    }

    [Fact]
    public void TheDrumStemIsMutedOnAMissAndRestoredOnAHit()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart("768 1", "1152 1"), "drums", "song"), Profile(Instrument.Drums, false));

        // At 2.5 s the note at 2 s has already been missed, so the drum stem should be muted.
        GameplayTests.RunTo(game, 2.5);
        // Stem index 6 is read here as AudioTests.StemVolume indexes it.
        float muted = AudioTests.StemVolume(BassAudioManager.instance, 6);
        Hit(game, 3, new[] { Red });
        float restored = AudioTests.StemVolume(BassAudioManager.instance, 6);

        // A miss sets the stem to 0.15 and a hit restores it to full volume.
        Assert.Equal(0.15f, muted);
        Assert.Equal(1f, restored);
    }

    // HandleNoteHit, the drums' other note handler: a lane note a second after the lane's last hit and a kick are missed,
    // each muting its own drum stem (the kick drums_1, the pads drums_2).
    [Fact]
    public void TheOtherNoteHandlerMissesALaneNoteOutsideTheLaneWindowAndMutesAMissedKicksStem()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart("768 1", "1152 0"), "drums_1", "drums_2", "song"), Profile(Instrument.Drums, false));
        // At 1 s neither note has been judged yet, so HandleNoteHit is called on fresh notes.
        GameplayTests.RunTo(game, 1);
        DrumsPlayer player = (DrumsPlayer)game.players[0];
        System.Reflection.BindingFlags own = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic;
        // The private state is written by reflection before the handler runs, so the handler's
        // result depends only on these values and the two notes.
        typeof(DrumsPlayer).GetField("expectedNoteMask", own).SetValue(player, (ushort)1);
        typeof(DrumsPlayer).GetField("tappingToken", own).SetValue(player, 7u);

        player.HandleNoteHit(game.players[0].notes[0]);
        player.HandleNoteHit(game.players[0].notes[1]);

        Assert.Equal(0, player.notesHitCount);
        // Stems 7 and 8 are indexed as AudioTests.StemVolume indexes them; both end at the muted
        // 0.15.
        Assert.Equal(new[] { 0.15f, 0.15f }, new[] { 7, 8 }.Select(stem => AudioTests.StemVolume(BassAudioManager.instance, stem)));
    }

    [Fact]
    public void ARollLaneCountsTheNotesPassedWhileItsPadIsPlayed()
    {
        // Eight red notes 48 ticks (0.125 s) apart from 2 s, inside a lane event of 336 ticks that
        // ends at tick 1104 (2.875 s), plus one note at tick 1536 (4 s).
        string notes = Chart(Enumerable.Range(0, 8).Select(i => 768 + 48 * i + " 1").Prepend("768 S 65 336").Append("1536 2").ToArray());
        GameManager game = GameplayTests.Load(Song("ExpertDrums", notes), Profile(Instrument.ProDrums, false));

        // Only three hits, at 2, 2.375 and 2.75 s, are made, yet all eight lane notes count as
        // hit.
        for (int i = 0; i < 8; i += 3)
        {
            Hit(game, 2 + i * 0.125, new[] { Red });
        }
        GameplayTests.RunTo(game, 4.5);

        Assert.Single(game.players[0].DrumLanes);
        Assert.Equal(8, game.players[0].notesHitCount);
        // The combo ends at 0 because the note at 4 s is never hit.
        Assert.Equal(0, game.players[0].combo);
    }

    [Fact]
    public void ABotGivesAccentedKicksTheirVelocity()
    {
        GameManager game = GameplayTests.Load(Song("ExpertDrums", Chart("768 0", "1152 0")), Profile(Instrument.ProDrums, true));
        GameplayTests.RunTo(game, 0);
        // The flag is set on the loaded note after the scene starts, so the bot sees the accent
        // without the chart carrying it.
        game.players[0].notes[1].flags |= Note.NoteFlags.DRUMS_ACCENT;

        Program.Run(60 * 30);

        Assert.Equal(1, ((DrumsPlayer)game.players[0]).strumScore);
        // The accented kick scores 100 against 50 for the plain one.
        Assert.Equal(50 + 100, game.players[0].score);
    }
}
