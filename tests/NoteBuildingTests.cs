/*
 * Checks how ChartProcessor turns a parsed chart into one player's note list. Each case goes
 * through Build, which starts TestWorld, makes a bare player from an instrument, controller and
 * modifier set, and hands it to BuildPlayerTrack with a freshly loaded chart. The guitar cases use
 * ChartTests.Song and the drum cases use DrumSong. The expected values are positional, so a change
 * in note ordering shows up as index mismatches. The last tests cover practice ranges, solo
 * sections, vocal phrases, star power phrases and the closest-note lookups.
 */
using System.Collections.Generic;
using System.Linq;
using StrikeCore;
using UnityEngine;
using Xunit;

public class NoteBuildingTests
{
    /// <summary>
    /// The controller goes into the profile as an int through CurrentValue. The player object
    /// carries only this profile, so anything BuildPlayerTrack reads from the player must come from
    /// it.
    /// </summary>
    private static BasePlayer Player(Instrument instrument, ControllerType controller = StrikeCore.ControllerType.Guitar, Modifier modifiers = 0)
    {
        PlayerProfile profile = new PlayerProfile { instrument = instrument, modifiers = modifiers };
        profile.controllerType.CurrentValue = (int)controller;
        BasePlayer player = new GameObject("Player").AddComponent<BasePlayer>();
        player.playerStuff = new CHPlayer { playerProfile = profile };
        return player;
    }

    /// <summary>
    /// Each call builds a new track from a new chart parse. Two Build calls in one test therefore
    /// never share Note objects.
    /// </summary>
    private static ChartProcessor.PlayerTrack Build(Instrument instrument, ControllerType controller = StrikeCore.ControllerType.Guitar, Modifier modifiers = 0, string chartText = ChartTests.Song)
    {
        TestWorld.Start();
        return ChartProcessor.BuildPlayerTrack(Player(instrument, controller, modifiers), ChartTests.Load(chartText));
    }

    /// <summary>
    /// Resolution 192 at 120 BPM gives 384 ticks per second. So the S 64 phrase at 576 starts at
    /// 1.5 s, and the 384 ticks from the coda event at 1536 to the last note at 1920 take 1 s. The
    /// S 65 phrase at 960 spans 384 ticks and covers the five notes placed 96 ticks apart.
    /// </summary>
    private const string DrumSong = @"[Song]
{
  Resolution = 192
}
[SyncTrack]
{
  0 = B 120000
}
[Events]
{
  1536 = E ""coda""
}
[ExpertDrums]
{
  0 = N 0 0
  0 = N 1 0
  192 = N 2 0
  192 = N 66 0
  192 = N 35 0
  384 = N 3 0
  384 = N 42 0
  576 = S 64 192
  576 = N 4 0
  768 = N 0 0
  768 = N 1 0
  768 = N 32 0
  960 = S 65 384
  960 = N 1 0
  1056 = N 1 0
  1152 = N 1 0
  1248 = N 1 0
  1344 = N 1 0
  1536 = S 64 384
  1536 = N 4 0
  1920 = N 0 0
}
";

    [Fact]
    public void GuitarNotesGetChordsTechniquesSustainsStarPowerAndSolo()
    {
        List<Note> notes = Build(Instrument.Guitar).Notes;

        // Tick 960 appears twice, so the chord at that tick is built as two separate notes rather
        // than one note with a combined mask.
        Assert.Equal(new uint[] { 0, 192, 240, 288, 384, 576, 672, 720, 768, 960, 960, 1152, 1536, 2400 }, notes.Select(n => n.Tick));
        Assert.Equal(new ushort[] { 1, 2, 4, 4, 3, 64, 8, 16, 16, 1, 4, 2, 1, 1 }, notes.Select(n => n.FretMask));
        // Single-letter aliases let the expected technique list line up with the tick list above.
        ChartNote2.Technique S = ChartNote2.Technique.Strum, H = ChartNote2.Technique.Hopo, T = ChartNote2.Technique.Tap;
        Assert.Equal(new[] { S, S, H, S, S, S, H, S, T, S, S, S, S, S }, notes.Select(n => n.kind));
        Assert.True(notes[4].IsChord);
        // 96 ticks lasting 0.25 s means 384 ticks per second at this point of the song.
        Assert.Equal(0.25f, notes[5].Length);
        Assert.Equal(96, notes[5].TickLength);
        Assert.True(notes[5].HasExtendedSustain);
        // Notes 9 and 10 are the two halves of the chord at 960. Only the first links forward
        // through NextInChord, and ChordFretMask 5 is 1 | 4, the union of both halves.
        Note green = notes[9], yellow = notes[10];
        Assert.True(green.IsDisjoint && yellow.IsDisjoint && yellow.HasSlave && !green.HasSlave);
        Assert.Same(yellow, green.NextInChord);
        Assert.Equal(5, green.ChordFretMask);
        Assert.Equal(0.25f, yellow.Length);
        // Only the notes at 768 and both halves at 960 fall inside a star power phrase.
        Assert.Equal(new[] { 768u, 960u, 960u }, notes.Where(n => n.HasStarPower).Select(n => n.Tick));
        Assert.True(green.HasStarPowerEnd && yellow.HasStarPowerEnd);
        Assert.True(notes[8].HasSoloBegin && notes[11].HasSoloEnd);
        // The guitar chart has no coda event, so no coda section is built.
        Assert.Null(Build(Instrument.Guitar).CodaSection);
    }

    [Fact]
    public void DrumNotesGetPadsDynamicsFillsLanesAndCoda()
    {
        ChartProcessor.PlayerTrack track = Build(Instrument.ProDrums, StrikeCore.ControllerType.Drums, chartText: DrumSong);
        List<Note> notes = track.Notes;

        // The expected masks are 0 (two notes), 192, 384, 576, 768 (two notes), five lane notes
        // from 960 to 1344, then 1536 and 1920.
        Assert.Equal(new ushort[] { 0x80, 0x1, 0x10, 0x4, 0x8, 0x80, 0x1, 0x1, 0x1, 0x1, 0x1, 0x1, 0x8, 0x80 }, notes.Select(n => n.FretMask));
        Assert.True(notes[0].IsDisjoint && notes[1].IsDisjoint && notes[1].HasDrumsSnare);
        Assert.True(notes[2].HasDrumsCymbal && notes[2].HasDrumsAccent);
        Assert.True(notes[3].HasDrumsTom && notes[3].HasDrumsGhost);
        // No note in the built track may carry the 0x100 mask, whatever the chart's extra note
        // numbers are.
        Assert.DoesNotContain(notes, n => n.FretMask == 0x100);

        // The fill phrase runs from 576 for 192 ticks, so it ends at 768. Its CurrentNote is
        // notes[6], the second note at that tick, and 576 ticks at 384 ticks per second gives the
        // 1.5 s time.
        ChartNote fill = Assert.Single(track.DrumFills);
        Assert.Same(notes[6], fill.CurrentNote);
        Assert.True(notes[6].HasDrumActivation);
        Assert.Equal(1.5f, fill.Time);

        // The S 65 phrase at 960 produces one lane section. Its first note is the first lane note,
        // notes[7].
        DrumLaneSection lane = Assert.Single(track.DrumLanes);
        Assert.Equal(960u, lane.Tick);
        Assert.Same(notes[7], lane.FirstNote);
        Assert.Equal(new[] { 960u, 1056u, 1152u, 1248u, 1344u }, notes.Where(n => (n.flags & Note.NoteFlags.DRUMS_LANE) != 0).Select(n => n.Tick));
        // notes[11], at 1344, is the last note inside the lane, so it alone carries the end flag.
        Assert.True((notes[11].flags & Note.NoteFlags.DRUMS_LANE_END) != 0);

        Assert.Equal(1536u, track.CodaSection.Tick);
        Assert.Equal(1f, track.CodaSection.Length);
    }

    [Fact]
    public void BasicDrumsFoldCymbalsIntoPadsAndDropDynamics()
    {
        // Plain Drums on the same chart folds the cymbal at 192 from 0x10 into 0x2 and drops the
        // accent and ghost flags that ProDrums keeps.
        List<Note> notes = Build(Instrument.Drums, StrikeCore.ControllerType.Drums, chartText: DrumSong).Notes;

        Assert.Equal(0x2, notes[2].FretMask);
        Assert.False(notes[2].HasDrumsAccent || notes[3].HasDrumsGhost);
    }

    /// <summary>
    /// Each row builds the guitar song with one modifier. A row whose masks match the unmodified
    /// list changes only techniques; the kinds string holds the first letter of each technique
    /// name.
    /// </summary>
    [Theory]
    [InlineData(Instrument.Guitar, Modifier.AltStrum, new ushort[] { 1, 2, 4, 4, 3, 64, 8, 16, 16, 1, 4, 2, 1, 1 }, "SSSSSSSSSSSSSS")]
    [InlineData(Instrument.Guitar, Modifier.Randomization, new ushort[] { 1, 2, 4, 4, 3, 64, 8, 16, 16, 1, 4, 2, 1, 1 }, "TTTTTTTTTTTTTT")]
    [InlineData(Instrument.Guitar, Modifier.Shuffle, new ushort[] { 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64, 64 }, "SSSSSSSSSSSSSS")]
    [InlineData(Instrument.Guitar, Modifier.ExtendedSustains, new ushort[] { 1, 2, 4, 4, 3, 64, 8, 16, 16, 1, 4, 2, 1, 1 }, "HHHHHHHHHHHHHH")]
    [InlineData(Instrument.Guitar, Modifier.NoExt, new ushort[] { 1, 2, 4, 4, 3, 64, 8, 16, 16, 1, 4, 2, 1, 1 }, "SSTSSSTSTSSSSS")]
    [InlineData(Instrument.Guitar, Modifier.PowerValue, new ushort[] { 1, 6, 12, 12, 7, 64, 24, 20, 20, 9, 4, 10, 3, 3 }, "SSHSSSHSTSSSSS")]
    [InlineData(Instrument.Guitar, Modifier.PowerMidi, new ushort[] { 16, 8, 4, 4, 24, 64, 2, 1, 1, 16, 4, 8, 16, 16 }, "SSHSSSHSTSSSSS")]
    public void GuitarModifiersChangeTheNotes(Instrument instrument, Modifier modifier, ushort[] frets, string kinds)
    {
        List<Note> notes = Build(instrument, modifiers: modifier).Notes;

        Assert.Equal(frets, notes.Select(n => n.FretMask));
        // Each technique is reduced to the first character of its enum name, giving S, H or T.
        Assert.Equal(kinds, new string(notes.Select(n => n.kind.ToString()[0]).ToArray()));
    }

    [Fact]
    public void DrumModifiersChangeTheNotes()
    {
        // PowerChill removes every 0x80 note.
        Assert.DoesNotContain(Build(Instrument.ProDrums, modifiers: Modifier.PowerChill, chartText: DrumSong).Notes, n => n.FretMask == 0x80);
        // ExtendedSustains keeps the 0x80 note at 768, and that note stays disjoint from the other
        // note at its tick.
        Assert.Contains(Build(Instrument.ProDrums, modifiers: Modifier.ExtendedSustains, chartText: DrumSong).Notes, n => n.Tick == 768 && n.FretMask == 0x80 && n.IsDisjoint);
        Assert.Equal(new ushort[] { 0x80, 0x8, 0x40, 0x2, 0x1 }, Build(Instrument.ProDrums, modifiers: Modifier.PowerMidi, chartText: DrumSong).Notes.Take(5).Select(n => n.FretMask));
        Assert.Equal(4, Build(Instrument.Drums, modifiers: Modifier.Shuffle, chartText: DrumSong).Notes[2].FretMask);
        // With ExtendedSustains and Randomization together, every note's mask becomes 0x80.
        Assert.All(Build(Instrument.ProDrums, modifiers: Modifier.ExtendedSustains | Modifier.Randomization, chartText: DrumSong).Notes, n => Assert.Equal(0x80, n.FretMask));
        // Two builds with Randomization must give the same masks, so the randomization repeats
        // identically from one build to the next.
        List<Note> randomized = Build(Instrument.ProDrums, modifiers: Modifier.Randomization, chartText: DrumSong).Notes;
        Assert.Equal(randomized.Select(n => n.FretMask), Build(Instrument.ProDrums, modifiers: Modifier.Randomization, chartText: DrumSong).Notes.Select(n => n.FretMask));
    }

    [Fact]
    public void PracticeRangeRepairsSoloMarks()
    {
        List<Note> notes = Build(Instrument.Guitar).Notes;

        // The range 960 to 1000 holds only the two chord halves at 960.
        List<Note> range = ChartProcessor.GetNotesInRange(notes, 960, 1000);

        Assert.Equal(new uint[] { 960, 960 }, range.Select(n => n.Tick));
        // The solo runs from 768 to 1152, so a range cut from its middle gets begin and end marks
        // on its notes, allowing the solo to start and finish inside the range.
        Assert.True(range[0].HasSoloBegin && range[1].HasSoloBegin);
        Assert.True(range[0].HasSoloEnd && range[1].HasSoloEnd);
        // A range that ends before the solo does not get a solo end mark added.
        Assert.DoesNotContain(ChartProcessor.GetNotesInRange(notes, 672, 767), n => n.HasSoloEnd);
    }

    [Fact]
    public void SoloSectionsAndVocalPhrases()
    {
        // The chart is loaded by hand here because GetSoloSections and BuildVocalPhrases need the
        // same Chart object that built the notes.
        TestWorld.Start();
        Chart chart = ChartTests.Load();
        List<Note> notes = ChartProcessor.BuildPlayerTrack(Player(Instrument.Guitar), chart).Notes;

        // The solo at 768 counts three notes: 768 and both halves at 960.
        Section solo = Assert.Single(ChartProcessor.GetSoloSections(chart, notes, Chart.Instrument2.Guitar, Chart.Difficulty2.Expert));
        Assert.Equal(768u, solo.Tick);
        Assert.Equal(3, solo.NoteCount);
        Assert.Equal(2f, solo.Time);
        // With the 960 notes removed, the solo's Duration shrinks to 0.5 s, so the duration
        // follows the notes that remain.
        notes.RemoveAll(n => n.Tick == 960);
        Assert.Equal(0.5f, Assert.Single(ChartProcessor.GetSoloSections(chart, notes, Chart.Instrument2.Guitar, Chart.Difficulty2.Expert)).Duration);

        VocalPhrase phrase = Assert.Single(ChartProcessor.BuildVocalPhrases(chart));
        Assert.Equal(192u, phrase.StartTick);
        Assert.Equal(400u, phrase.EndTick);
        Assert.Equal(new[] { "Hel-", "lo" }, phrase.Syllables.Select(s => s.Text));
        // The syllable's start time is compared to the chart's own tick-to-time conversion, to
        // five decimal places.
        Assert.Equal(chart.GetTimeAtTick(300), phrase.Syllables[1].StartTime, 5);
    }

    [Fact]
    public void StarPowerPhraseWithoutNotesDoesNotSwallowTheNext()
    {
        // Three phrases are added before the note at 192. The phrases at 100 and 150 are 10 ticks
        // long and hold no note. The phrase at 192 is 60 ticks long and covers both 192 and 240.
        List<Note> notes = Build(Instrument.Guitar, chartText: ChartTests.Song.Replace("  192 = N 1 0\n", "  100 = S 2 10\n  150 = S 2 10\n  192 = S 2 60\n  192 = N 1 0\n")).Notes;

        // Compared with the plain song, only 192 and 240 gain star power. The noteless phrases
        // must not stretch forward and take in later notes.
        Assert.Equal(new[] { 192u, 240u, 768u, 960u, 960u }, notes.Where(n => n.HasStarPower).Select(n => n.Tick));
    }

    [Fact]
    public void ClosestNoteAfterTheLastIsTheLast()
    {
        List<Note> notes = Build(Instrument.Guitar).Notes;

        // A tick past the end gives the last index. For 200, the note at 192 (8 ticks away) beats
        // the note at 240 (40 ticks away).
        Assert.Equal(notes.Count - 1, NoteRangeExtensions.FindClosestIndex(notes, 5000));
        Assert.Equal(1, NoteRangeExtensions.FindClosestIndex(notes, 200));
        // Inside the window 200 to 260, the note at 240 is the only candidate for tick 230.
        Assert.Same(notes[2], NoteRangeExtensions.FindClosestInWindow(notes, 230, 200, 260));
        // The window 1900 to 2100 falls between the notes at 1536 and 2400, so no note is found
        // and the result is null.
        Assert.Null(NoteRangeExtensions.FindClosestInWindow(notes, 2000, 1900, 2100));
    }
}
