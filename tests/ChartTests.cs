/*
 * Checks that a Chart built from .chart text, either UTF-8 bytes or a notes.chart file in a song
 * folder, reads its metadata, tempo and time-signature changes, events, sections and note tracks.
 * It also checks that the chart converts between ticks and seconds and lays out a beat map. Most
 * tests parse the same sample text through Load, so the numbers asserted below come from tracing
 * that sample.
 */
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

public class ChartTests
{
    /// <summary>
    /// Resolution 192 means a beat is 192 ticks, and B 120000 makes that beat half a second, so
    /// tick 768 falls at 2 s. From 768 the tempo doubles to 240 BPM, a quarter second per beat,
    /// which puts 1152 at 2.5 s and 1536 at 3 s. TS 6 3 stores the denominator as a power of two,
    /// so 2^3 gives the 8 asserted below.
    /// </summary>
    public const string Song = @"[Song]
{
  Name = ""Test Song""
  Artist = ""Tester""
  Charter = ""Someone""
  Offset = 0
  Resolution = 192
  Player2 = rhythm
  Difficulty = 3
  PreviewStart = 1.5
  Genre = ""rock""
  Year = "", 2005""
}
[SyncTrack]
{
  0 = TS 4
  0 = B 120000
  768 = B 240000
  1536 = TS 3
  1536 = A 1000
  2112 = TS 6 3
}
[Events]
{
  0 = E ""section Intro_Part""
  192 = E ""phrase_start""
  200 = E ""lyric Hel-""
  300 = E ""lyric lo""
  400 = E ""phrase_end""
  768 = E ""section Verse""
  2304 = E ""coda""
  2688 = E ""end""
}
[ExpertSingle]
{
  0 = N 0 0
  192 = N 1 0
  240 = N 2 0
  288 = N 2 0
  384 = N 0 0
  384 = N 1 0
  576 = N 7 96
  672 = N 3 0
  672 = N 5 0
  720 = N 4 0
  720 = N 5 0
  768 = S 2 200
  768 = N 4 0
  768 = N 6 0
  768 = E solo
  960 = N 0 0
  960 = N 2 192
  1152 = N 1 0
  1152 = E soloend
  1536 = N 0 0
  2400 = N 0 0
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
  576 = N 4 0
  576 = N 32 0
}
[ExpertFoo]
{
  0 = N 0 0
}
[EasyVocals]
{
  0 = E something
}
";

    /// <summary>
    /// Takes the chart as raw UTF-8 bytes, the same form a file read would give.
    /// </summary>
    public static Chart Load(string text = Song)
    {
        return new Chart(Encoding.UTF8.GetBytes(text));
    }

    [Fact]
    public void LoadsAChartSong()
    {
        TestWorld.Start();

        Chart chart = Load();

        Assert.True(chart.LoadSucceeded);
        Assert.Equal("Test Song", chart.SongName);
        Assert.Equal("Tester", chart.Artist);
        Assert.Equal("Someone", chart.Charter);
        // The lowercase rhythm in the text comes back capitalised, and the Year value loses its
        // leading comma and space.
        Assert.Equal("Rhythm", chart.Player2);
        Assert.Equal(3, chart.Difficulty);
        Assert.Equal(1.5f, chart.PreviewStart);
        Assert.Equal("2005", chart.Year);
        Assert.Equal(192f, chart.ResolutionInt);
        Assert.Equal(new uint[] { 0, 768 }, chart.BpmEvents.Select(b => b.Tick));
        Assert.Equal(new uint[] { 4, 3, 6 }, chart.TimeSignatures.Select(t => t.Numerator));
        Assert.Equal(8u, chart.TimeSignatures[2].Denominator);
        // Section events are kept apart from the other events and have their underscores turned
        // into spaces; coda and end land in their own fields.
        Assert.Equal(new[] { "Intro Part", "Verse" }, chart.Sections.Select(s => s.Name));
        Assert.Equal(new[] { ChartEvent.EventType.PhraseStart, ChartEvent.EventType.LyricText, ChartEvent.EventType.LyricText, ChartEvent.EventType.PhraseEnd }, chart.Events.Select(e => e.Type));
        Assert.Equal("Hel-", chart.Events[1].Text);
        Assert.Equal(2304u, chart.CodaEvent.Tick);
        Assert.Equal(2688u, chart.EndEvent.Tick);
        // ExpertSingle has 18 N lines, but the three with fret 5 or 6 add to a note rather than
        // standing as notes of their own, which leaves 15. The drums section likewise counts 6 of
        // its 9 N lines.
        Assert.Equal(15, chart.GetTrack(Chart.Instrument2.Guitar, Chart.Difficulty2.Expert).Notes.Count);
        Assert.Equal(6, chart.GetTrack(Chart.Instrument2.Drums, Chart.Difficulty2.Expert).Notes.Count);
        Assert.False(chart.HasNotes(Chart.Instrument2.Bass, Chart.Difficulty2.Expert));
        // The last note sits at 2400, and the expected last tick is one resolution, 192 ticks,
        // beyond it.
        Assert.Equal(2400u + 192u, chart.GetLastTick());
    }

    [Fact]
    public void ChartWithoutSectionsGetsTenPracticeSections()
    {
        TestWorld.Start();

        // Renaming every section event leaves the chart with none, so ten evenly spaced percentage
        // sections are generated instead. Section 5 starts at half of the last tick, 0.5 × 2592 =
        // 1296.
        Chart chart = Load(Song.Replace("E \"section", "E \"x"));

        Assert.Equal(10, chart.Sections.Count);
        Assert.Equal("0% - 10%", chart.Sections[0].Name);
        Assert.Equal("50% - 60%", chart.Sections[5].Name);
        Assert.Equal((uint)(0.5f * chart.GetLastTick()), chart.Sections[5].tick);
    }

    [Fact]
    public void BrokenChartFailsToLoad()
    {
        TestWorld.Start();

        // An unparsable tempo value fails the load instead of throwing.
        Assert.False(Load("[Song]\n{\n  Name = \"x\"\n}\n[SyncTrack]\n{\n  0 = B abc\n}\n").LoadSucceeded);
        // The same sample also fails once the 3/4 change is moved from tick 1536 to tick 700.
        Assert.False(Load(Song.Replace("1536 = TS 3", "700 = TS 3")).LoadSucceeded);
    }

    [Fact]
    public void ChartLoadsFromASongFolderAndSetsTheSongOffset()
    {
        SongEntry song = new SongEntry();
        TestWorld.Start(song);
        string folder = Directory.CreateTempSubdirectory().FullName;
        // The offset in the file is 0.25 seconds; the song entry receives it as 250.
        File.WriteAllText(Path.Combine(folder, "notes.chart"), Song.Replace("Offset = 0", "Offset = 0.25"));

        Chart chart = new Chart(folder);

        Assert.Equal(0.25f, chart.SongOffset);
        Assert.Equal(250, song.SongOffset);
        Assert.Throws<FileNotFoundException>(() => new Chart(Path.Combine(folder, "missing")));
    }

    [Fact]
    public void TicksAndSecondsConvertAcrossTempoChanges()
    {
        TestWorld.Start();
        Chart chart = Load();

        Assert.Equal(0.5f, chart.GetTimeAtTick(192));
        Assert.Equal(2f, chart.GetTimeAtTick(768));
        Assert.Equal(2.5f, chart.GetTimeAtTick(1152));
        Assert.Equal(3f, chart.GetTimeBetweenTicks(0, 1536));
        Assert.Equal(0f, chart.GetTimeBetweenTicks(100, 100));
        Assert.Equal(1152u, chart.GetTickAtSeconds(2.5f));
        // A quarter second at 120 BPM is half a beat, 96 ticks, and negative times clamp to tick
        // 0.
        Assert.Equal(96u, chart.GetTickAtSeconds(0.25f));
        Assert.Equal(0u, chart.GetTickAtSeconds(-1f));
        Assert.Equal(1152u, chart.GetTickAtTime(2.5f));
        Assert.Equal(96u, chart.GetTickAtTime(0.25f));
        // A chart with no data still converts: one second at the assumed 120 BPM and 192
        // resolution gives two beats, 384 ticks.
        Assert.Equal(384u, new Chart().GetTickAtTime(1f));
        Assert.Equal(3f, chart.TimeSignatures[1].Time);
        // Tick 2000 lies between the changes at 1536 and 2112, so the 3/4 signature applies; 767
        // is one tick before any change, so the opening 4/4 applies.
        Assert.Same(chart.TimeSignatures[1], chart.GetTimeSignatureAt(2000));
        Assert.Same(chart.TimeSignatures[0], chart.GetTimeSignatureAt(767));
    }

    [Fact]
    public void BeatMapFollowsTheTimeSignatures()
    {
        TestWorld.Start();
        Chart chart = Load();
        BeatMap beats = chart.BeatMap;

        Assert.Equal(new[] { 0f, 0.5f, 1f, 1.5f, 2f }, beats.BeatTimes.Take(5));
        Assert.Equal(new[] { BeatKind.MEASURE, BeatKind.BEAT_STRONG, BeatKind.BEAT_STRONG, BeatKind.BEAT_STRONG, BeatKind.MEASURE }, beats.BeatTypes.Take(5));
        // A 4/4 measure takes 2 s at 120 BPM and 1 s at 240 BPM, reaching 3 s. The following 3/4
        // measure of 576 ticks at 240 BPM takes 0.75 s, ending at 3.75.
        Assert.Equal(new[] { 0f, 2f, 3f, 3.75f }, beats.MeasureTimes.Take(4));
        // Finds where the 6/8 section begins by its time, so the next four beat kinds are the
        // pattern of a measure in that signature.
        int sixEight = beats.BeatTimes.IndexOf(chart.GetTimeAtTick(2112));
        Assert.Equal(new[] { BeatKind.MEASURE, BeatKind.BEAT_WEAK, BeatKind.BEAT_STRONG, BeatKind.BEAT_WEAK }, beats.BeatTypes.Skip(sixEight).Take(4));

        beats.AdvanceTo(2.5);
        Assert.Equal(2, beats.MeasureCursor);
        Assert.Equal(3, beats.GetMeasureIndex(new Note(3.1f, 0f, 1, ChartNote2.Technique.Strum, Note.NoteFlags.NONE, 0, 0)));
    }
}
