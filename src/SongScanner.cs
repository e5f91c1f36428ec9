/*
 * Rebuilds the whole song library from one folder. Every folder under it, the folder itself
 * included, is tried as a chart folder, and then every .pack file under it is tried as a packed
 * song. A song that throws is logged and skipped, so one bad entry does not stop the scan. The
 * results replace AllSongs, the buffer and recent lists start empty, and the checksum index is
 * rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public static class SongScanner
{
    public const string PackedSongExtension = ".pack";

    public static void Scan(string songsFolder)
    {
        SongLibrary.ResetGroupCache();
        List<SongEntry> songs = new List<SongEntry>();
        // Ordinal sorting gives the same song order on every run, whatever order the file system
        // lists the entries in.
        foreach (string folder in Directory.GetDirectories(songsFolder, "*", SearchOption.AllDirectories).Prepend(songsFolder).OrderBy(f => f, StringComparer.Ordinal))
        {
            Add(songs, folder, SongEntry.FromFolder);
        }
        foreach (string file in Directory.GetFiles(songsFolder, "*" + PackedSongExtension, SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
        {
            Add(songs, file, SongEntry.FromPackedFile);
        }
        SongLibrary.AllSongs = songs;
        SongLibrary.SongBuffer = new List<SongEntry>();
        SongLibrary.RecentIndices = new List<int>();
        SongLibrary.RecentKeys = new List<string>();
        SongLibrary.RebuildChecksumIndex();
    }

    private static void Add(List<SongEntry> songs, string path, Func<string, SongEntry> load)
    {
        try
        {
            SongEntry song = load(path);
            if (song != null)
            {
                songs.Add(song);
            }
        }
        catch (Exception e)
        {
            Debug.LogWarning("Skipped song " + path + ": " + e.Message);
        }
    }
}
