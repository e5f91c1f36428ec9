/*
 * Maps a filter name to a predicate over SongEntry objects, returning null when no predicate can
 * be built. Fixed names map to static helpers that read one instrument flag or boolean field of
 * the song. The three "Current …" names instead build a closure that compares each candidate with
 * a reference song taken from the optional context. A SongFolder context is first reduced to its
 * first song, so callers may pass either a song or a folder.
 */
using System;
using StrikeCore;

public static class SongFilters
{
    /// <summary>
    /// Each helper matches Func&lt;SongEntry, bool&gt;, so GetFilter can return it directly as a
    /// method group without writing a lambda.
    /// </summary>
    private static bool HasLeadGuitar(SongEntry s) => s.charts.HasInstrument(Instrument.Guitar);

    private static bool HasDrums(SongEntry s) => s.charts.HasInstrument(Instrument.Drums);

    private static bool HasProDrums(SongEntry s) => s.charts.HasInstrument(Instrument.ProDrums);

    private static bool HasBass(SongEntry s) => s.charts.HasInstrument(Instrument.Bass);

    private static bool HasKeys(SongEntry s) => s.charts.HasInstrument(Instrument.Keys);

    private static bool HasSixFretGuitar(SongEntry s) => s.charts.HasInstrument(Instrument.SixFretGuitar);

    private static bool HasSixFretBass(SongEntry s) => s.charts.HasInstrument(Instrument.SixFretBass);

    private static bool HasSixFretCoop(SongEntry s) => s.charts.HasInstrument(Instrument.SixFretCoop);

    private static bool HasSixFretRhythm(SongEntry s) => s.charts.HasInstrument(Instrument.SixFretRhythm);

    private static bool HasRhythmGuitar(SongEntry s) => s.charts.HasInstrument(Instrument.RhythmGuitar);

    private static bool HasGuitarCoop(SongEntry s) => s.charts.HasInstrument(Instrument.GuitarCoop);

    /// <summary>
    /// These four read a field of the entry directly rather than asking its charts.
    /// </summary>
    private static bool HasLyrics(SongEntry s) => s.lyrics;

    private static bool HasVideo(SongEntry s) => s.videoBackground;

    private static bool HasModchart(SongEntry s) => s.modchart;

    private static bool IsAvailable(SongEntry s) => s.isAvailableOnline;

    /// <summary>
    /// Name matching is exact and case-sensitive, so "drums" returns null. context matters only for
    /// the three "Current …" cases.
    /// </summary>
    public static Func<SongEntry, bool> GetFilter(string filterName, object context = default)
    {
        // A folder with songs is replaced by its first song. An empty folder stays a SongFolder,
        // so the context-based cases below fall through to null.
        if (context is SongFolder folder && folder.Songs.Count > 0) context = folder.Songs[0];

        switch (filterName)
        {
            case "Available":
                {
                    return IsAvailable;
                }
            case "Lead Guitar":
                {
                    return HasLeadGuitar;
                }
            case "Drums":
                {
                    return HasDrums;
                }
            case "Pro Drums":
                {
                    return HasProDrums;
                }
            case "Bass Guitar":
                {
                    return HasBass;
                }
            case "Keys":
                {
                    return HasKeys;
                }
            case "6 Fret Lead Guitar":
                {
                    return HasSixFretGuitar;
                }
            case "6 Fret Bass Guitar":
                {
                    return HasSixFretBass;
                }
            case "6 Fret Guitar Coop":
                {
                    return HasSixFretCoop;
                }
            case "6 Fret Rhythm":
                {
                    return HasSixFretRhythm;
                }
            case "Rhythm Guitar":
                {
                    return HasRhythmGuitar;
                }
            case "Guitar Coop":
                {
                    return HasGuitarCoop;
                }
            case "Lyrics":
                {
                    return HasLyrics;
                }
            case "Video":
                {
                    return HasVideo;
                }
            case "Modchart":
                {
                    return HasModchart;
                }
            case "Current Charter":
                {
                    // The reference song is captured by the lambda, so later filtering compares
                    // every entry against this one song's Charter.
                    if (context is SongEntry song)
                    {
                        return (SongEntry other) => other.Charter == song.Charter;
                    }
                    // A missing or non-song context leaves the switch and ends at the null return.
                    break;
                }
            case "Current Playlist":
                {
                    if (context is SongEntry song)
                    {
                        return (SongEntry other) => other.topLevelPlaylist == song.topLevelPlaylist;
                    }
                    break;
                }
            case "Current Source":
                {
                    // This filter is built only when the library's sources recognise the reference
                    // song's iconName. Otherwise it falls through to null.
                    if (context is SongEntry song && SongLibrary.Sources.HasSource(song.iconName))
                    {
                        return (SongEntry other) => other.iconName == song.iconName;
                    }
                    break;
                }
        }
        // Callers must handle null, which covers both unknown names and context cases that could
        // not be built.
        return null;
    }
}
