/*
 * Holds one song's metadata, built either from a folder that holds notes.chart and song.ini or
 * from a packed archive file. Each loader fills the fields that come from its own source and then
 * calls Fill. Fill turns the seven text values into metadata entries, reads chart availability
 * from the chart bytes and sets the checksum to the MD5 of those bytes. The score track takes the
 * same checksum as its hash. LoadChart later reads the full chart from the archive payload or from
 * the folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using StrikeCore;

public class SongEntry
{
    /// <summary>
    /// Maps each instrument to the song.ini key that holds its difficulty; FromFolder reads every
    /// key and stores -1 when a key is missing.
    /// </summary>
    private static readonly Dictionary<Instrument, string> IntensityKeys = new Dictionary<Instrument, string>
    {
        { Instrument.Guitar, "diff_guitar" },
        { Instrument.Bass, "diff_bass" },
        { Instrument.Rhythm, "diff_rhythm" },
        { Instrument.GuitarCoop, "diff_guitar_coop" },
        { Instrument.Keys, "diff_keys" },
        { Instrument.Drums, "diff_drums" },
        { Instrument.ProDrums, "diff_drums_real" },
        { Instrument.GHLGuitar, "diff_guitarghl" },
        { Instrument.GHLBass, "diff_bassghl" },
        { Instrument.GHLRhythm, "diff_rhythm_ghl" },
        { Instrument.GHLGuitarCoop, "diff_guitar_coop_ghl" }
    };

    public MetadataValue Name;

    public MetadataValue Artist;

    public MetadataValue Album;

    public MetadataValue Genre;

    public MetadataValue Year;

    public MetadataValue Charter;

    public MetadataValue Playlist;

    /// <summary>
    /// This is the first segment of the playlist path, split on either kind of slash, so "Rock/80s"
    /// gives "Rock".
    /// </summary>
    public string topLevelPlaylist = string.Empty;

    public string iconName = string.Empty;

    public int albumTrack;

    public int playlistTrack;

    public int songLength;

    public DateTime dateAdded;

    public int playCount;

    public SongHash checksum;

    public ChartAvailability charts;

    public ChartTrack scores = new ChartTrack();

    public bool lyrics;

    public bool videoBackground;

    public bool modchart;

    public bool isAvailableOnline;

    public bool filtered;

    public bool isMIDIChart;

    public bool forceFiveLane;

    public int SongOffset;

    public string folderPath;

    public string iniPath;

    public bool isEnc;

    public TextureArchive songEnc;

    /// <summary>
    /// Stays -1 when no preview start is given; packed songs never set it.
    /// </summary>
    public float previewStart = -1f;

    /// <summary>
    /// Difficulty per instrument, with -1 meaning unknown.
    /// </summary>
    private readonly Dictionary<Instrument, int> intensities = new Dictionary<Instrument, int>();

    public string Name_StrippedTags => Name.Stripped;

    public string Artist_StrippedTags => Artist.Stripped;

    public string Genre_StrippedTags => Genre.Stripped;

    public string Charter_StrippedTags => Charter.Stripped;

    public string Year_Stripped => Year.Stripped;

    public string checksumString => checksum.ToString();

    /// <summary>
    /// Returns null when the folder has no notes.chart, and SongScanner then does not add it as a
    /// song.
    /// </summary>
    public static SongEntry FromFolder(string folder)
    {
        string chartPath = Path.Combine(folder, "notes.chart");
        if (!File.Exists(chartPath))
        {
            return null;
        }
        SongEntry song = new SongEntry { folderPath = folder, iniPath = Path.Combine(folder, "song.ini") };
        byte[] chart = File.ReadAllBytes(chartPath);
        INIParser ini = new INIParser();
        ini.Open(song.iniPath);
        // The seven values follow MetadataType order by index (0 to 6), which Fill and GetMetadata
        // also expect; each key is the enum name in lower case.
        string[] values = new string[7];
        for (int i = 0; i < values.Length; i++)
        {
            values[i] = ini.ReadValue("song", ((MetadataType)i).ToString().ToLowerInvariant(), string.Empty);
        }
        // An empty name falls back to the folder name, so "Songs/My Song" gives "My Song".
        if (values[0].Length == 0)
        {
            values[0] = Path.GetFileName(folder);
        }
        // If index 5 (Charter) is empty, the frets key is used instead.
        if (values[5].Length == 0)
        {
            values[5] = ini.ReadValue("song", "frets", string.Empty);
        }
        // album_track is used first; if it is missing, track is used; if both are missing, the
        // value is 0.
        song.albumTrack = ini.ReadValue("song", "album_track", ini.ReadValue("song", "track", 0));
        song.playlistTrack = ini.ReadValue("song", "playlist_track", 0);
        song.songLength = ini.ReadValue("song", "song_length", 0);
        song.iconName = ini.ReadValue("song", "icon", string.Empty);
        song.previewStart = ini.ReadValue("song", "preview_start_time", -1);
        song.modchart = ini.ReadValue("song", "modchart", false);
        song.forceFiveLane = ini.ReadValue("song", "five_lane_drums", false);
        foreach (KeyValuePair<Instrument, string> key in IntensityKeys)
        {
            song.intensities[key.Key] = ini.ReadValue("song", key.Value, -1);
        }
        ini.Close();
        // Lyrics count as present when a double quote followed by lyric and a space appears
        // anywhere in the chart, decoded as UTF-8.
        song.lyrics = Encoding.UTF8.GetString(chart).Contains("\"lyric ");
        // Any file named video, with any extension, counts as a video background.
        song.videoBackground = Directory.GetFiles(folder, "video.*").Length > 0;
        // Keeps only the date; the time of day is dropped.
        song.dateAdded = Directory.GetCreationTime(folder).Date;
        song.Fill(values, chart);
        return song;
    }

    public static SongEntry FromPackedFile(string path)
    {
        TextureArchive archive = new TextureArchive(path);
        EntryRecord record = archive.Metadata;
        SongEntry song = new SongEntry { folderPath = Path.GetDirectoryName(path), isEnc = true, songEnc = archive };
        // The position in this array decides the instrument: index i is stored under
        // (Instrument)i.
        sbyte[] intensities = { record.GuitarIntensity, record.BassIntensity, record.RhythmIntensity, record.GuitarCoopIntensity, record.KeysIntensity, record.DrumsIntensity, record.ProDrumsIntensity, record.GHLGuitarIntensity, record.GHLBassIntensity, record.GHLRhythmIntensity, record.GHLGuitarCoopIntensity };
        for (int i = 0; i < intensities.Length; i++)
        {
            song.intensities[(Instrument)i] = intensities[i];
        }
        song.songLength = record.SongLength;
        song.dateAdded = File.GetCreationTime(path).Date;
        // The archive payload is used as the chart bytes, so the checksum and chart availability
        // are computed from the payload.
        song.Fill(new[] { record.Title, record.Artist, record.Album, record.Genre, record.Year, record.Charter, record.Playlist }, archive.Payload);
        return song;
    }

    /// <summary>
    /// values must hold seven strings in MetadataType order, and values[6] must not be null because
    /// it is split.
    /// </summary>
    private void Fill(string[] values, byte[] chart)
    {
        Name = SongLibrary.GetMetadataValue(MetadataType.Name, values[0]);
        Artist = SongLibrary.GetMetadataValue(MetadataType.Artist, values[1]);
        Album = SongLibrary.GetMetadataValue(MetadataType.Album, values[2]);
        Genre = SongLibrary.GetMetadataValue(MetadataType.Genre, values[3]);
        Year = SongLibrary.GetMetadataValue(MetadataType.Year, values[4]);
        Charter = SongLibrary.GetMetadataValue(MetadataType.Charter, values[5]);
        Playlist = SongLibrary.GetMetadataValue(MetadataType.Playlist, values[6]);
        topLevelPlaylist = values[6].Split('/', '\\')[0];
        charts = new ChartAvailability(Encoding.UTF8.GetString(chart));
        using (MD5 md5 = MD5.Create())
        {
            // Identical chart bytes give the same 16-byte checksum, whatever the folder or
            // metadata.
            checksum.SetData(md5.ComputeHash(chart));
        }
        // Scores are looked up by the same checksum as the chart.
        scores.Hash = checksum;
    }

    public MetadataValue GetMetadata(MetadataType type)
    {
        // Builds a new array in MetadataType order on each call; a type outside 0 to 6 throws
        // IndexOutOfRangeException.
        return new[] { Name, Artist, Album, Genre, Year, Charter, Playlist }[(int)type];
    }

    public int GetIntensity(Instrument instrument)
    {
        // Returns -1 for an instrument that was never stored.
        return intensities.TryGetValue(instrument, out int intensity) ? intensity : -1;
    }

    public Chart LoadChart()
    {
        // Returns null both when loading throws (the exception is logged) and when the chart
        // reports a failed load.
        try
        {
            Chart chart = isEnc ? new Chart(songEnc.Payload) : new Chart(folderPath);
            return chart.LoadSucceeded ? chart : null;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogException(e);
            return null;
        }
    }
}
