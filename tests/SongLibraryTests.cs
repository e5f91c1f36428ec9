/*
 * Writes small chart folders into a temp songs folder and scans them with SongScanner. The tests
 * then check what SongLibrary builds: metadata, tabs that sort and group songs, groups that
 * collapse in a flat item index, filters, random picks and checksum order. Further tests check
 * chart settings read from song.ini and score records read from binary streams. WriteSong and
 * Library create the folders. Every test that calls Library starts a new world and scan, so the
 * library's static state comes from that scan.
 */
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;
using Xunit;

public class SongLibraryTests
{
    private static string WriteSong(string songs, string folder, string ini, params string[] tracks)
    {
        string path = Path.Combine(songs, folder);
        Directory.CreateDirectory(path);
        // Every chart has resolution 192 and one tempo entry. Each requested track gets two notes
        // 192 ticks apart, and an empty ExpertKeyboard section is always appended.
        string chart = "[Song]\n{\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = B 120000\n}\n";
        foreach (string track in tracks)
        {
            chart += "[" + track + "]\n{\n  0 = N 0 0\n  192 = N 1 0\n}\n";
        }
        File.WriteAllText(Path.Combine(path, "notes.chart"), chart + "[ExpertKeyboard]\n{\n}\n");
        // With a null ini no song.ini is written.
        if (ini != null)
        {
            File.WriteAllText(Path.Combine(path, "song.ini"), "[song]\n" + ini);
        }
        return path;
    }

    // Three songs, a folder without a chart and a song.ini that is not an INI file.
    private static string Library()
    {
        TestWorld.Start();
        new GameObject("Localization").AddComponent<Localization>();
        string songs = Directory.CreateTempSubdirectory().FullName;
        WriteSong(songs, "b/Beta", "name = Beta\nartist = Zed\nalbum = Two\ngenre = Rock\nyear = 2001\ncharter = Ann\nplaylist = Pack/One\nplaylist_track = 2\nsong_length = 125000\ndiff_guitar = 3\ndiff_drums = 5\nicon = custom\n", "ExpertSingle", "HardSingle", "ExpertDrums");
        WriteSong(songs, "a/Alpha", "name = Alpha\nartist = <color=red>Amy</color>\nalbum = One\ngenre = Pop\nyear = 1999\ncharter = Bob\nplaylist = Pack/One\nplaylist_track = 1\nsong_length = 61000\ndiff_guitar = 5\nalbum_track = 2\n", "ExpertSingle");
        WriteSong(songs, "c/Gamma", "name = Gamma\nartist = amy\nalbum = One\ncharter = Ann\nsong_length = 62000\nalbum_track = 1\n", "EasyDoubleBass");
        // Broken's song.ini is not in INI form, so its metadata falls back to defaults such as
        // Unknown Artist.
        WriteSong(songs, "d/Broken", "this is not = an ini [file", "ExpertGHLGuitar");
        // NoChart has a song.ini but no chart, and the scan leaves it out of the library.
        Directory.CreateDirectory(Path.Combine(songs, "e/NoChart"));
        File.WriteAllText(Path.Combine(songs, "e/NoChart/song.ini"), "[song]\nname = Nothing\n");
        SongScanner.Scan(songs);
        return songs;
    }

    private static string[] Groups()
    {
        // Renders each group as its folder path, a colon and its song names in group order.
        return SongLibrary.CurrentGroups.Select(g => g.FolderPath + ":" + string.Join(",", g.Songs.Select(s => s.Name.Text))).ToArray();
    }

    [Fact]
    public void ScanFillsTheLibraryFromTheSongsFolder()
    {
        Library();

        // AllSongs follows the folder names a to d, not the order the folders were written in.
        Assert.Equal(new[] { "Alpha", "Beta", "Gamma", "Broken" }, SongLibrary.AllSongs.Select(s => s.Name.Text));
        SongEntry beta = SongLibrary.AllSongs[1];
        Assert.Equal("Zed", beta.Artist.Text);
        Assert.Equal("Ann", beta.Charter.Text);
        // Beta and Gamma have the same charter text, and both entries hold the same metadata
        // instance.
        Assert.Same(beta.Charter, SongLibrary.AllSongs[2].Charter);
        Assert.Equal(125000, beta.songLength);
        // The playlist Pack/One gives Pack, the part before the slash, as the top-level playlist.
        Assert.Equal("Pack", beta.topLevelPlaylist);
        // HardSingle gives a guitar Hard chart and ExpertDrums gives drums. diff_drums 5 becomes
        // the drum intensity, and a missing bass part gives -1.
        Assert.True(beta.charts.HasChart(Instrument.Guitar, Difficulty.Hard));
        Assert.False(beta.charts.HasChart(Instrument.Guitar, Difficulty.Easy));
        Assert.True(beta.charts.HasInstrument(Instrument.Drums));
        Assert.False(beta.charts.HasInstrument(Instrument.Keys));
        Assert.Equal(5, beta.GetIntensity(Instrument.Drums));
        Assert.Equal(-1, beta.GetIntensity(Instrument.Bass));
        // Stripped removes the color tags from the artist.
        Assert.Equal("Amy", SongLibrary.AllSongs[0].Artist.Stripped);
        Assert.Equal("Unknown Artist", SongLibrary.AllSongs[3].Artist.Text);
        Assert.Empty(SongLibrary.SongBuffer);
        // Loading the chart reads the two notes that WriteSong put in the HardSingle track.
        Assert.Equal(2, beta.LoadChart().GetTrack(Chart.Instrument2.Guitar, Chart.Difficulty2.Hard).Notes.Count);
    }

    [Fact]
    public void ScanAddsPackedSongFiles()
    {
        TestWorld.Start();
        string songs = Directory.CreateTempSubdirectory().FullName;
        // The packed file holds the deflated chart bytes and no images, in the archive form
        // TextureArchiveTests builds. It takes the packed extension so that the scan picks it up.
        byte[] chart = File.ReadAllBytes(Path.Combine(WriteSong(songs, "folder", null, "ExpertDrums"), "notes.chart"));
        File.Move(TextureArchiveTests.Pack(ImageFlags.NONE, TextureArchiveTests.Deflate(chart), new byte[0][], new byte[0][]), Path.Combine(songs, "packed" + SongScanner.PackedSongExtension));

        SongScanner.Scan(songs);

        // The packed entry lists after the folder song. Its name and charter fall back to Song and
        // Charter, and its checksum matches the unpacked chart.
        SongEntry packed = SongLibrary.AllSongs[1];
        Assert.True(packed.isEnc);
        Assert.Equal("Song", packed.Name.Text);
        Assert.Equal("Charter", packed.Charter.Text);
        Assert.True(packed.charts.HasChart(Instrument.Drums, Difficulty.Expert));
        Assert.Equal(SongLibrary.AllSongs[0].checksum, packed.checksum);
        Assert.Equal(2, packed.LoadChart().GetTrack(Chart.Instrument2.Drums, Chart.Difficulty2.Expert).Notes.Count);
        // songEnc is disposed once the chart has been read.
        packed.songEnc.Dispose();
    }

    [Fact]
    public void TabsSortAndGroupTheSongs()
    {
        Library();

        SongLibrary.SelectTab("Artist");
        // Alpha and Gamma share one artist group, although one value has color tags and the other
        // is lower case. The group keeps the tagged spelling, and songs without an artist go to
        // Unknown Artist.
        Assert.Equal(new[] { "<color=red>Amy</color>:Alpha,Gamma", "Unknown Artist:Broken", "Zed:Beta" }, Groups());
        SongLibrary.SelectTab("Album");
        // Within the album, album_track puts Gamma (1) before Alpha (2).
        Assert.Equal("One:Gamma,Alpha", Groups()[0]);
        SongLibrary.SelectTab("Playlist");
        // Playlist groups use the part after the top level and follow playlist_track. Songs with
        // no playlist go to Unknown Playlist.
        Assert.Equal(new[] { "One:Alpha,Beta", "Unknown Playlist:Broken,Gamma" }, Groups());
        // A changed playlist shows only after RefreshPlaylistGroups runs. Gamma, which has no
        // playlist_track, then comes first in One.
        SongLibrary.AllSongs[2].Playlist = SongLibrary.GetMetadataValue(MetadataType.Playlist, "Pack/One");
        SongLibrary.RefreshPlaylistGroups();
        Assert.Equal(new[] { "One:Gamma,Alpha,Beta", "Unknown Playlist:Broken" }, Groups());
        SongLibrary.SelectTab("Song Length");
        // Lengths group by whole minutes, longest first. 125000 ms gives 00:02:00, 61000 and 62000
        // ms share 00:01:00, and no length gives 00:00:00.
        Assert.Equal(new[] { "00:02:00:Beta", "00:01:00:Gamma,Alpha", "00:00:00:Broken" }, Groups());
        SongLibrary.SelectTab("Intensity - Lead Guitar");
        // Intensity comes from diff_guitar, highest first. Songs without a lead guitar part go to
        // No Part.
        Assert.Equal(new[] { "5 Intensity:Alpha", "3 Intensity:Beta", "No Part:Gamma,Broken" }, Groups());
        SongLibrary.SelectTab("Source");
        // Only Beta sets icon, so it alone gets a named source.
        Assert.Equal(new[] { "Custom Songs:Beta", "No Source:Alpha,Gamma,Broken" }, Groups());
        SongLibrary.SelectTab("Charter");
        Assert.Equal(new[] { "Ann:Beta,Gamma", "Bob:Alpha", "Unknown Charter:Broken" }, Groups());

        // Every tab must place each of the four songs exactly once.
        foreach (string tab in SongLibrary.TabNames)
        {
            SongLibrary.SelectTab(tab);
            Assert.Equal(4, SongLibrary.CurrentGroups.Sum(g => g.Songs.Count));
        }
    }

    [Fact]
    public void FoldersCollapseAndMapFlatIndices()
    {
        Library();
        SongLibrary.SelectTab("Charter");
        SongEntry bob = SongLibrary.AllSongs[0];

        // Songs sit inline after their group. The first group is at 0 with its two songs at 1 and
        // 2, the second group is at 3 with its song at 4, and the third group is at 5 with its
        // song at 6, for seven slots.
        Assert.Same(SongLibrary.CurrentGroups[1], SongLibrary.GetItemAt(3));
        Assert.Same(bob, SongLibrary.GetItemAt(4));
        Assert.Equal(4, SongLibrary.GetItemIndex(bob));
        Assert.Equal(7, SongLibrary.SongSlotCount);

        // Collapsing the first group removes its two songs from the flat index, so the second
        // group moves to 1 and its song to 2. Calling ShiftGroupOffsets again expands the group
        // back.
        SongLibrary.ShiftGroupOffsets(SongLibrary.CurrentGroups[0]);

        Assert.Same(SongLibrary.CurrentGroups[1], SongLibrary.GetItemAt(1));
        Assert.Equal(2, SongLibrary.GetItemIndex(bob));
        Assert.Equal(4, SongLibrary.FindNextGroupIndex(1));
        SongLibrary.ShiftGroupOffsets(SongLibrary.CurrentGroups[0]);
        Assert.Equal(4, SongLibrary.GetItemIndex(bob));
    }

    [Fact]
    public void FiltersHideSongsUntilCleared()
    {
        Library();
        SongLibrary.SelectTab("Song");

        // Filters stack, and the groups shrink with them. Lead Guitar keeps only the songs that
        // have a guitar part.
        SongLibrary.AddPredicateFilter(SongFilters.GetFilter("Lead Guitar"), "Lead Guitar");
        Assert.Equal(new[] { "Alpha", "Beta" }, SongLibrary.GetFilteredSongs().Select(s => s.Name.Text));
        Assert.Equal(2, SongLibrary.CurrentGroups.Sum(g => g.Songs.Count));

        // The Current Charter filter built from Beta keeps songs with Beta's charter among those
        // that still pass Lead Guitar.
        SongLibrary.AddPredicateFilter(SongFilters.GetFilter("Current Charter", SongLibrary.AllSongs[1]), "Current Charter");
        Assert.Equal(new[] { "Beta" }, SongLibrary.GetFilteredSongs().Select(s => s.Name.Text));
        Assert.True(SongLibrary.HasFilter("Current Charter"));
        // A filter that rejects everything makes GetRandomSong(true) return null.
        SongLibrary.AddPredicateFilter(s => false, "None");
        Assert.Null(SongLibrary.GetRandomSong(true));
        SongLibrary.RemoveFilterByKey("None");

        SongLibrary.RemoveFilterByKey("Current Charter");
        Assert.Equal(2, SongLibrary.GetFilteredSongs().Count);

        SongLibrary.ClearAllFilters();
        Assert.Equal(4, SongLibrary.GetFilteredSongs().Count);
        Assert.Empty(SongLibrary.ActiveFilterKeys);
        // Alpha sets no icon, so Current Source built from it gives no filter. Built from Beta, it
        // keeps only Beta.
        Assert.Null(SongFilters.GetFilter("Current Source", SongLibrary.AllSongs[0]));
        Assert.Equal("Beta", SongLibrary.GetFilteredSongs().Where(SongFilters.GetFilter("Current Source", SongLibrary.AllSongs[1])).Single().Name.Text);
    }

    [Fact]
    public void RandomPicksComeFromTheLibrary()
    {
        Library();
        SongLibrary.SelectTab("Song");

        Assert.Contains(SongLibrary.GetRandomSong(), SongLibrary.AllSongs);
        // Only Gamma has an EasyDoubleBass track, and 2 is its place in AllSongs. A part that no
        // song has gives -1.
        Assert.Equal(2, SongLibrary.PickRandomChartIndex(Instrument.Bass, Difficulty.Easy));
        Assert.Equal(-1, SongLibrary.PickRandomChartIndex(Instrument.Keys, Difficulty.Expert));
        // The flat index returned must land on a song and not on a group.
        int flat = SongLibrary.PickNextRandomIndex();
        Assert.IsType<SongEntry>(SongLibrary.GetItemAt(flat));
    }

    [Fact]
    public void ChecksumsIndexTheSongsForOnlineSync()
    {
        Library();

        // The request reaches past the end, so it returns the three hashes from index 1 onward, in
        // ascending order.
        SongHash[] hashes = SongLibrary.GetChecksums(1, 10);

        Assert.Equal(3, hashes.Length);
        Assert.Equal(SongLibrary.SongsByChecksum[1].checksum, hashes[0]);
        Assert.True(hashes[0].CompareTo(hashes[1]) < 0);
        SongEntry alpha = SongLibrary.AllSongs[0];
        // GetChecksumIndex maps a song back to its slot in SongsByChecksum.
        Assert.Equal(alpha.checksum, SongLibrary.SongsByChecksum[SongLibrary.GetChecksumIndex(alpha)].checksum);
        Assert.Equal(32, alpha.checksumString.Length);
        SongLibrary.SetAllAvailableOnline(true);
        Assert.All(SongLibrary.AllSongs, s => Assert.True(s.isAvailableOnline));
    }

    [Fact]
    public void ChartSettingsComeFromSongIni()
    {
        TestWorld.Start();
        // hopo_frequency 99999 is held to 65535. The video start time and end events keep 0 and
        // true because the ini leaves them out.
        string folder = WriteSong(Directory.CreateTempSubdirectory().FullName, "s", "hopo_frequency = 99999\neighthnote_hopo = 1\nmultiplier_note = 116\ndelay = -50\n", "ExpertSingle");
        ChartSettings settings = new ChartSettings();

        settings.LoadFromIni(SongEntry.FromFolder(folder));

        Assert.Equal(65535, settings.HopoFrequency);
        Assert.True(settings.EighthnoteHopo);
        Assert.Equal(116, settings.MultiplierNote);
        Assert.Equal(-50, settings.Delay);
        Assert.Equal(0, settings.VideoStartTime);
        Assert.True(settings.EndEvents);
    }

    [Fact]
    public void SongIniHopoSettingsChangeNaturalHopos()
    {
        GlobalVariables globals = TestWorld.Start();
        // The chart is rewritten so the second note sits at tick 96, half of the 192-tick
        // resolution after the first. It turns from strum to hopo only once the chart settings are
        // loaded from this ini.
        string folder = WriteSong(Directory.CreateTempSubdirectory().FullName, "s", "eighthnote_hopo = true\n");
        File.WriteAllText(Path.Combine(folder, "notes.chart"), "[Song]\n{\n  Resolution = 192\n}\n[SyncTrack]\n{\n  0 = B 120000\n}\n[ExpertSingle]\n{\n  0 = N 0 0\n  96 = N 1 0\n}\n");
        SongEntry song = SongEntry.FromFolder(folder);

        Assert.Equal(ChartNote2.Technique.Strum, song.LoadChart().GetTrack(Chart.Instrument2.Guitar, Chart.Difficulty2.Expert).Notes[1].RawType);
        globals.chartSettings.LoadFromIni(song);
        Assert.Equal(ChartNote2.Technique.Hopo, song.LoadChart().GetTrack(Chart.Instrument2.Guitar, Chart.Difficulty2.Expert).Notes[1].RawType);
    }

    [Fact]
    public void ScoreRecordsRoundTripAndKeepTheBest()
    {
        ChartTrack track = new ChartTrack();
        // The hash bytes run from 1 to 16, with three scores across two instruments.
        track.Hash.SetData(Enumerable.Range(1, 16).Select(i => (byte)i).ToArray());
        track.AddScore(new NoteRecord(Instrument.Guitar, Difficulty.Hard, 90, false, 4, Modifier.AltStrum, 50000, 0));
        track.AddScore(new NoteRecord(Instrument.Guitar, Difficulty.Expert, 80, true, 3, 0, 40000, 0));
        track.AddScore(new NoteRecord(Instrument.Drums, Difficulty.Easy, 100, true, 5, 0, 1000, 0));
        MemoryStream stream = new MemoryStream();
        track.Write(new BinaryWriter(stream));
        stream.Position = 0;

        ChartTrack read = new ChartTrack();
        // Read returns 2, one per scored instrument. The guitar entry has the Hard record's
        // percent, stars, score and modifiers, plus the full combo from the Expert record.
        Assert.Equal(2, read.Read(new BinaryReader(stream)));

        Assert.Equal(track.Hash, read.Hash);
        Assert.Equal(3, read.Revision);
        NoteRecord guitar = read.GetScore(Instrument.Guitar);
        Assert.Equal(90, guitar.Percent);
        Assert.True(guitar.IsFullCombo);
        Assert.Equal(4, guitar.Stars);
        Assert.Equal(50000, guitar.Score);
        Assert.Equal(Difficulty.Hard, guitar.Difficulty);
        Assert.Equal((uint)Modifier.AltStrum, guitar.Modifiers);
        Assert.False(read.GetScore(Instrument.Keys).IsValid);
    }

    [Fact]
    public void LegacyScoreRecordsRead()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        // The first legacy record is an empty string followed by 49 zero bytes, and reading it
        // returns 0.
        writer.Write(string.Empty);
        writer.Write(new byte[50 - 1]);
        // The second record stores the hash as hex text, which reads back as bytes 1 to 16.
        // Revision 7 and one bass score at Medium with 75% and 12345 follow.
        writer.Write("0102030405060708090A0B0C0D0E0F10");
        writer.Write((byte)1);
        writer.Write((ushort)7);
        writer.Write((byte)1);
        writer.Write((short)Instrument.Bass);
        writer.Write((byte)Chart.Difficulty2.Medium);
        writer.Write((byte)75);
        writer.Write(false);
        writer.Write((short)0);
        writer.Write((byte)2);
        writer.Write((byte)0);
        writer.Write(12345);
        stream.Position = 0;
        BinaryReader reader = new BinaryReader(stream);

        Assert.Equal(0, new ChartTrack().ReadLegacy(reader));
        ChartTrack track = new ChartTrack();
        Assert.Equal(1, track.ReadLegacy(reader));

        Assert.Equal(Enumerable.Range(1, 16).Select(i => (byte)i), track.Hash.ToArray());
        Assert.Equal(7, track.Revision);
        NoteRecord bass = track.GetScore(Instrument.Bass);
        Assert.Equal(Difficulty.Medium, bass.Difficulty);
        Assert.Equal(75, bass.Percent);
        Assert.Equal(12345, bass.Score);
    }
}
