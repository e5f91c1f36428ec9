using UnityEngine;

/// <summary>
/// Helper class that caches metadata from .ini files
/// </summary>
public class ChartSettings
{

    public bool EighthnoteHopo;
    public int MultiplierNote;
    public int HopoFrequency;
    public int Delay;
    public int VideoStartTime;
    public double SongEndTime;
    public bool EndEvents;
    public bool IsLoaded;

    /// <summary>
    /// Clears metadata cache.
    /// </summary>
    public void ResetDefaults()
    {
        EighthnoteHopo = false;
        MultiplierNote = 0;
        HopoFrequency = 0;
        Delay = 0;
        VideoStartTime = 0;
        SongEndTime = 0.0d;
        IsLoaded = false;
        EndEvents = true;
    }

    /// <summary>
    /// Copies metadata cache from existing <see cref="ChartMetadata"/> instance.
    /// </summary>
    /// <param name="metadata"><see cref="ChartMetadata"/> to copy cache from.</param>
    public void CopyFrom(ChartMetadata metadata)
    {
        EighthnoteHopo = metadata.HasEighthnoteHopo;
        MultiplierNote = metadata.MultiplierNote;
        HopoFrequency = metadata.HopoFrequency;
        Delay = metadata.Delay;
        VideoStartTime = metadata.VideoStartTime;
        SongEndTime = metadata.SongEndTime;
        EndEvents = metadata.EndEvents;
        IsLoaded = true;
    }

    /// <summary>
    /// Resets metadata cache for an encrypted song's <see cref="EntryRecord"/>.
    /// </summary>
    /// <param name="record"><see cref="EntryRecord"/> of the encrypted song.</param>
    public void LoadEncoded(EntryRecord record)
    {
        // Same values as ResetDefaults, except IsLoaded is left as it was.
        Delay = 0;
        HopoFrequency = 0;
        EighthnoteHopo = false;
        SongEndTime = 0.0d;
        MultiplierNote = 0;
        VideoStartTime = 0;
        EndEvents = true;
    }

    /// <summary>
    /// Loads <see cref="ChartSettings"/> metadata from the song's .ini file.
    /// </summary>
    /// <param name="song"><see cref="SongEntry"/> to load metadata cache from.</param>
    public void LoadFromIni(SongEntry song)
    {
        // Encrypted .ini file
        if (song.isEnc)
        {
            // Encrypted songs have no readable .ini, so they get the fixed defaults instead.
            LoadEncoded(song.songEnc.Metadata);
            return;
        }

        INIParser ini = new INIParser();
        ini.Open(song.iniPath);
        // Clamped to 0..65535, the range of an unsigned 16-bit value, the width HopoFrequency is
        // sent with in ChartSettingsMessage.
        HopoFrequency = Mathf.Clamp(ini.ReadValue("song", "hopo_frequency", 0), 0, 65535);
        EighthnoteHopo = ini.ReadValue("song", "eighthnote_hopo", false);
        MultiplierNote = ini.ReadValue("song", "multiplier_note", 0);
        Delay = ini.ReadValue("song", "delay", 0);
        VideoStartTime = ini.ReadValue("song", "video_start_time", 0);
        // A missing end_events key defaults to true, the same as ResetDefaults.
        EndEvents = ini.ReadValue("song", "end_events", true);
        // SongEndTime and IsLoaded are not set from the .ini and keep their earlier values.
        ini.Close();

    }
}
