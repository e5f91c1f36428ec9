/*
 * Keeps the in-memory song library and turns it into the foldered, flat-indexed list that the song
 * browser scrolls through. Filters hide songs in AllSongs through each entry's filtered flag.
 * SelectTab then groups the visible songs into SongFolder lists, caching one list per entry of
 * TabNames, and RemoveEmptyGroups gives every folder its BaseIndex. In that flat index a folder's
 * header sits at BaseIndex and its songs follow from BaseIndex + 1, which GetItemAt, GetItemIndex,
 * FindGroupIndex and the random pickers rely on. Metadata strings are interned per MetadataType
 * into indexed MetadataValue lists, which WriteValues and ReadValuesFrom persist as a binary
 * block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StrikeCore;
using UnityEngine;

public static class SongLibrary
{
    /// <summary>
    /// Master list that filtering, grouping and random picks read from; SongCount is its length.
    /// </summary>
    public static List<SongEntry> AllSongs;
    public static List<SongEntry> SongBuffer;
    public static List<int> RecentIndices;
    public static List<string> RecentKeys;
    /// <summary>
    /// Copy of AllSongs sorted by checksum, rebuilt by RebuildChecksumIndex; GetChecksums and
    /// GetChecksumIndex read positions in this order, so it goes stale when AllSongs changes until
    /// it is rebuilt.
    /// </summary>
    public static List<SongEntry> SongsByChecksum;
    /// <summary>
    /// One cached folder list per tab, indexed like TabNames; a null slot means that tab is
    /// regrouped on its next selection. Several methods write slots 5, 11, 12 and 13 by number,
    /// which line up with "Playlist", "Play Count", "Stars Earned" and "Percentage", so reordering
    /// TabNames breaks them.
    /// </summary>
    private static List<SongFolder>[] groupsTypes;
    /// <summary>
    /// Folders of the selected tab in flat-index order; assigned by SelectTab and by
    /// CreateGroupsByProperty.
    /// </summary>
    public static List<SongFolder> CurrentGroups;
    /// <summary>
    /// Index into TabNames of the selected tab; -1 until SelectTab first runs, which then takes the
    /// saved setting.
    /// </summary>
    public static int CurrentTab = -1;
    private static SourceCatalog _sources;

    /// <summary>
    /// Placeholder texts for blank metadata, picked by the MetadataType's integer value, so their
    /// order must follow that enum's numbering.
    /// </summary>
    private static readonly string[] unknownNames = new string[]
    {
        "Unknown Name",
        "Unknown Artist",
        "Unknown Album",
        "Unknown Genre",
        "Unknown Year",
        "Unknown Charter",
        "Unknown Playlist"
    };

    /// <summary>
    /// Interned metadata values per type; a value's index is its position in its list, which
    /// GetMetadataValue(type, index) and ReadValuesFrom depend on.
    /// </summary>
    private static Dictionary<MetadataType, List<MetadataValue>> metaLists = new Dictionary<MetadataType, List<MetadataValue>>()
    {
        {MetadataType.Name,     new List<MetadataValue>() },
        {MetadataType.Artist,   new List<MetadataValue>() },
        {MetadataType.Album,    new List<MetadataValue>() },
        {MetadataType.Genre,    new List<MetadataValue>() },
        {MetadataType.Year,     new List<MetadataValue>() },
        {MetadataType.Charter,  new List<MetadataValue>() },
        {MetadataType.Playlist, new List<MetadataValue>() },
    };

    /// <summary>
    /// Tab captions, used as the switch labels in SelectTab and matched by position elsewhere; each
    /// entry has a matching case there.
    /// </summary>
    public static string[] TabNames = new string[]
    {
        "Song",
        "Artist",
        "Artist - Album",
        "Album",
        "Charter",
        "Playlist",
        "Genre",
        "Year",
        "Song Length",
        "Date Added",
        "Source",
        "Play Count",
        "Stars Earned",
        "Percentage",
        "Intensity - Lead Guitar",
        "Intensity - Bass Guitar",
        "Intensity - 6 Fret Lead Guitar",
        "Intensity - 6 Fret Bass Guitar",
        "Intensity - 6 Fret Rhythm Guitar",
        "Intensity - 6 Fret Guitar Coop",
        "Intensity - Rhythm Guitar",
        "Intensity - Guitar Coop",
        "Intensity - Keys",
        "Intensity - Drums",
        "Intensity - Pro Drums",
    };

    public static string[] FilterLabels = new string[]
    {
        "Clear All Filters",
        "Add Search Filter",
        "Available",
        "Lead Guitar",
        "Drums",
        "Pro Drums",
        "Bass Guitar",
        "Keys",
        "6 Fret Lead Guitar",
        "6 Fret Bass Guitar",
        "6 Fret Rhythm",
        "6 Fret Guitar Coop",
        "Rhythm Guitar",
        "Guitar Coop",
        "Lyrics",
        "Video",
        "Modchart",
        "Current Charter",
        "Current Playlist",
        "Current Source",
    };

    /// <summary>
    /// Holds the same strings as FilterLabels for constant-time membership checks.
    /// </summary>
    public static HashSet<string> FilterLabelSet = new HashSet<string>(FilterLabels);


    private static XorShiftRandom random = new XorShiftRandom();

    /// <summary>
    /// Active filters in the order they were added; a song stays visible only while it passes all
    /// of them, and ActiveFilterKeys mirrors their display names.
    /// </summary>
    private static List<SongFilter> bucketFilters = new List<SongFilter>();
    /// <summary>
    /// Set by ApplyFilterToAllSongs to whether at least one song survived the filters applied so
    /// far.
    /// </summary>
    private static bool isAnySongFiltered = false;
    /// <summary>
    /// True once any filter has been applied and false after UnFilterAllSongs; IsReady combines it
    /// with isAnySongFiltered.
    /// </summary>
    private static bool isAnyGroupFiltered = false;
    public static List<string> ActiveFilterKeys = new List<string>();
    /// <summary>
    /// Tells SelectTab to drop every cached tab, because filtering changed which songs are visible.
    /// </summary>
    private static bool isFiltered = false;

    /// <summary>
    /// Shared buffer returned by GetFilteredSongs; every call clears and refills this same
    /// instance, and several sort methods sort it in place.
    /// </summary>
    private static List<SongEntry> filteredSongs = new List<SongEntry>();

    public static SongEntryEnumerator ActiveSongs
    {
        get => new SongEntryEnumerator(AllSongs, false);
    }

    /// <summary>
    /// True when no filter is applied or at least one song is still visible; GetRandomSong returns
    /// null otherwise.
    /// </summary>
    public static bool IsReady => !isAnyGroupFiltered || isAnySongFiltered;


    /// <summary>
    /// Returns the shared filteredSongs list rather than a copy, so a caller's reference is
    /// overwritten by the next call. With includeFiltered it holds every song; otherwise it holds
    /// only songs whose filtered flag is clear, in AllSongs order.
    /// </summary>
    public static List<SongEntry> GetFilteredSongs(bool includeFiltered = false)
    {
        filteredSongs.Clear();
        if (includeFiltered)
            filteredSongs.AddRange(AllSongs);
        else
        {
            foreach (var song in AllSongs)
            {
                if (!song.filtered)
                    filteredSongs.Add(song);
            }
        }
        return filteredSongs;
    }

    /// <summary>
    /// Reapplies the active filters in order after UnFilterAllSongs. Each filter skips songs that
    /// are already hidden, so the final isAnySongFiltered reflects the songs that pass all filters.
    /// </summary>
    private static void ApplyFiltersToAllSongs()
    {
        isAnySongFiltered = false;

        foreach (var filter in bucketFilters)
        {
            ApplyFilterToAllSongs(filter);
        }
    }

    /// <summary>
    /// Tests only songs that are still visible, so filters combine as a logical AND; a failing song
    /// is hidden and is never unhidden here. Example: with 10 visible songs of which 3 fail, 7 are
    /// counted and isAnySongFiltered becomes true.
    /// </summary>
    private static void ApplyFilterToAllSongs(SongFilter filter)
    {
        int numVisibleSongs = 0;

        foreach (var song in AllSongs)
        {
            if (song.filtered)
                continue;

            if (!filter.Predicate(song))
                song.filtered = true;
            else
                ++numVisibleSongs;
        }

        // With zero survivors IsReady becomes false, which stops GetRandomSong.
        isAnySongFiltered = numVisibleSongs > 0;

        isAnyGroupFiltered = true;
        isFiltered = true;
    }

    /// <summary>
    /// Linear match on DisplayName; the display name is what identifies a filter when adding and
    /// removing.
    /// </summary>
    public static bool HasFilter(string filterName)
    {
        for (int i = 0; i < bucketFilters.Count; i++)
        {
            if (filterName == bucketFilters[i].DisplayName)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Clears every song's filtered flag and both status flags; bucketFilters is left untouched, so
    /// callers either clear it or reapply it.
    /// </summary>
    private static void UnFilterAllSongs()
    {
        foreach (var song in AllSongs)
        {
            song.filtered = false;
        }

        isAnyGroupFiltered = false;
        isAnySongFiltered = false;
    }

    public static void ClearAllFilters()
    {
        UnFilterAllSongs();
        bucketFilters.Clear();
        ActiveFilterKeys.Clear();

        RebuildCurrentTab();
    }

    /// <summary>
    /// Ignores a filter whose display name is already active. Applying only the new filter is
    /// enough, because songs already hidden stay hidden. The current tab is not regrouped here.
    /// </summary>
    public static void AddFilter(SongFilter filter)
    {
        if (HasFilter(filter.DisplayName))
            return;

        ActiveFilterKeys.Add(filter.DisplayName);
        bucketFilters.Add(filter);

        ApplyFilterToAllSongs(filter);
    }

    /// <summary>
    /// Removes the first filter with this name. The filtered flag does not record which filter hid
    /// a song, so every song is unhidden and the remaining filters are reapplied from scratch.
    /// </summary>
    public static void RemoveFilter(string name)
    {
        bool did_remove = false;

        foreach (var filter in bucketFilters)
        {
            if (name == filter.DisplayName)
            {
                bucketFilters.Remove(filter);
                did_remove = true;
                // Leaving right after Remove avoids continuing the foreach over a modified list,
                // which would throw.
                break;
            }
        }

        if (did_remove)
        {
            ActiveFilterKeys.Remove(name);

            UnFilterAllSongs();
            ApplyFiltersToAllSongs();
        }
    }

    /// <summary>
    /// Returns the first visible song, in AllSongs order, that the predicate accepts, or null if
    /// there is none.
    /// </summary>
    public static SongEntry FindFirstVisibleSong(Func<SongEntry, bool> bucketFilter)
    {
        foreach (var song in AllSongs)
        {
            if (!song.filtered && bucketFilter(song))
            {
                return song;
            }
        }

        return null;
    }

    /// <summary>
    /// Unlike AddFilter, this also regroups the current tab.
    /// </summary>
    public static void AddPredicateFilter(Func<SongEntry, bool> filter, string name, bool clearFilters = false)
    {
        AddFilter(new SongFilter(filter, name, clearFilters));
        RebuildCurrentTab();
    }

    public static void RemoveFilterByKey(string name)
    {
        RemoveFilter(name);
        RebuildCurrentTab();
    }

    /// <summary>
    /// Clamps count so the range ends at SongCount: index 95 and count 10 with 100 songs yield 5
    /// checksums. Reads SongsByChecksum, so that index must be rebuilt after AllSongs changes.
    /// </summary>
    public static SongHash[] GetChecksums(int index, int count)
    {
        count = index + count > SongCount ? SongCount - index : count;
        var result = new SongHash[count];
        for (int i = 0; i < count; i++)
            result[i] = SongsByChecksum[index + i].checksum;
        return result;
    }

    public static void SetAllAvailableOnline(bool available)
    {
        foreach (var song in AllSongs)
            song.isAvailableOnline = available;
    }

    public static int SongCount
    {
        get => AllSongs.Count;
    }

    /// <summary>
    /// Number of flat slots: one past the last folder's TotalCount, or 0 when there are no folders.
    /// </summary>
    public static int SongSlotCount
    {
        get
        {
            if (CurrentGroups.Count == 0)
                return 0;
            return CurrentGroups.Last().TotalCount + 1;
        }
    }

    /// <summary>
    /// Created on first access, which also loads the source definitions through LoadSourceFile.
    /// </summary>
    public static SourceCatalog Sources
    {
        get
        {
            if (_sources == null)
            {
                _sources = new SourceCatalog();
                LoadSourceFile();
            }
            return _sources;
        }
    }

    public static void ClearRecentLists()
    {
        SongBuffer.Clear();
        RecentIndices.Clear();
        RecentKeys.Clear();
    }

    public static void ClearMetadataValues()
    {
        foreach (var kvp in metaLists)
        {
            kvp.Value.Clear();
        }
    }

    /// <summary>
    /// Allocates the cache on first use, then nulls every slot so each tab is regrouped on its next
    /// selection; the interned metadata values are cleared as well.
    /// </summary>
    public static void ResetGroupCache()
    {
        if (groupsTypes == null)
        {
            groupsTypes = new List<SongFolder>[TabNames.Length];
        }

        for (int i = 0; i < groupsTypes.Length; i++)
        {
            groupsTypes[i] = null;
        }

        ClearMetadataValues();
    }

    /// <summary>
    /// ToggleCollapsed returns how far the folder's slot count changed, and every later folder
    /// shifts by that amount so flat indices stay contiguous. Earlier folders are left as they are.
    /// </summary>
    public static void ShiftGroupOffsets(SongFolder folder)
    {
        int delta = folder.ToggleCollapsed();
        for (int i = CurrentGroups.IndexOf(folder) + 1; i < CurrentGroups.Count; i++)
        {
            CurrentGroups[i].BaseIndex += delta;
        }
    }

    /// <summary>
    /// Linear scan for the folder holding a flat index: the first folder whose successor starts
    /// past songIndex, or else the last folder. Example: with bases 0, 4 and 9, songIndex 5 gives 1
    /// because 9 &gt; 5. Returns 0 when startIndex is already past the end.
    /// </summary>
    public static int FindGroupIndex(int songIndex, int startIndex = 0)
    {
        for (; startIndex < CurrentGroups.Count; startIndex++)
            if (startIndex == CurrentGroups.Count - 1 || CurrentGroups[startIndex + 1].BaseIndex > songIndex)
                return startIndex;
        return 0;
    }

    /// <summary>
    /// Resolves a flat index to a folder header (offset 0) or a song (offset n maps to Songs[n -
    /// 1]). With bases 0, 4 and 9, index 5 is offset 1 in folder 1, so it is that folder's first
    /// song.
    /// </summary>
    public static object GetItemAt(int songIndex)
    {
        if (CurrentGroups.Count == 0)
            return null;
        var groupIndex = FindGroupIndex(songIndex);
        var group = CurrentGroups[groupIndex];
        songIndex -= group.BaseIndex;
        if (songIndex == 0)
            return group;
        return group.Songs[songIndex - 1];
    }

    /// <summary>
    /// Inverse of GetItemAt; null, or a song that is in no folder, yields 1, the first song slot.
    /// </summary>
    public static int GetItemIndex(object thing)
    {
        if (thing == null)
            return 1;
        if (thing is SongFolder)
            return (thing as SongFolder).BaseIndex;
        var song = (SongEntry) thing;
        foreach (var group in CurrentGroups)
        {
            int subIndex = group.Songs.IndexOf(song);
            if (subIndex != -1)
                return group.BaseIndex + subIndex + 1;
        }
        return 1;
    }

    /// <summary>
    /// Blank text maps to the type's placeholder, so all blank values share one entry. Existing
    /// values are found by exact text with a linear search, and a new value gets the list's current
    /// count as its index.
    /// </summary>
    public static MetadataValue GetMetadataValue(MetadataType metaType, string str)
    {
        string value = str;
        if (string.IsNullOrWhiteSpace(value) || string.IsNullOrEmpty(value))
        {
            value = unknownNames[(int) metaType];
        }

        List<MetadataValue> list = metaLists[metaType];
        MetadataValue metaObject = list.Find(x => x.Text.Equals(value));

        if (metaObject == null)
        {
            metaObject = MetadataValue.Create(metaType, value, list.Count);
            list.Add(metaObject);
        }
        return metaObject;
    }

    public static MetadataValue GetMetadataValue(MetadataType metaType, int index)
    {
        return metaLists[metaType][index];
    }

    public static string CurrentTabName
    {
        get => TabNames[CurrentTab];
    }

    /// <summary>
    /// Picks a random visible song, expands its folder if collapsed so the song has a slot, then
    /// returns its flat index; returns -1 when no song can be picked.
    /// </summary>
    public static int PickNextRandomIndex()
    {
        SongEntry song = GetRandomSong(true);
        if (song == null)
            return -1;

        SongFolder songGroup = null;
        foreach (var group in CurrentGroups)
        {
            if (group.Songs.IndexOf(song) != -1)
            {
                songGroup = group;
                break;
            }
        }

        if (songGroup.IsCollapsed)
            ShiftGroupOffsets(songGroup);

        return GetItemIndex(song);
    }

    /// <summary>
    /// Finds the folder whose range covers flatIndex, falling back to the last folder when none
    /// does. It expands that folder if collapsed and returns a random song slot in it.
    /// UnityEngine.Random.Range with ints excludes the maximum, so base 10 with 3 songs gives 11,
    /// 12 or 13.
    /// </summary>
    public static int FindGroupForIndex(int flatIndex)
    {
        int index = 0;

        if (CurrentGroups.Count == 1)
        {
            index = 0;
        }
        else
        {
            for (index = 0; index < CurrentGroups.Count - 1; ++index)
            {
                if (flatIndex >= CurrentGroups[index].BaseIndex && flatIndex < CurrentGroups[index + 1].BaseIndex)
                    break;
            }
        }

        if (CurrentGroups[index].IsCollapsed)
        {
            ShiftGroupOffsets(CurrentGroups[index]);
        }
        return CurrentGroups[index].BaseIndex + 1 + UnityEngine.Random.Range(0, CurrentGroups[index].Songs.Count);
    }

    /// <summary>
    /// Returns null while IsReady is false; filteredOnly restricts the draw to visible songs.
    /// </summary>
    public static SongEntry GetRandomSong(bool filteredOnly = false)
    {
        if (!IsReady)
            return null;

        List<SongEntry> pool = filteredOnly ? GetFilteredSongs() : AllSongs;
        return pool[random.NextInt(0, pool.Count)];
    }

    /// <summary>
    /// Returns -1 when no song matches; with Instrument.None every song matches. Otherwise
    /// FindIndex searches forward from a random start and returns -1 when no match lies at or after
    /// that start, so the loop retries with a new start until it finds one.
    /// </summary>
    public static int PickRandomChartIndex(Instrument instrument, Difficulty difficulty)
    {
        int index = -1;
        if (!AllSongs.Exists(x => instrument == Instrument.None || x.charts.HasChart(instrument, difficulty)))
            return index;
        while (index == -1)
        {
            index = random.NextInt(0, AllSongs.Count);
            index = AllSongs.FindIndex(index, x => instrument == Instrument.None || x.charts.HasChart(instrument, difficulty));
        }
        UnityEngine.Debug.Log(index);
        return index;
    }

    /// <summary>
    /// Regroups the selected tab if needed and publishes its folders as CurrentGroups; does nothing
    /// when the library is empty.
    /// </summary>
    public static void SelectTab(string tabName, bool force = false)
    {
        if (AllSongs.Count == 0)
            return;

        if (!force)
        {
            // A null name before any tab is chosen takes the saved tab setting; later null calls
            // cycle to the next tab and wrap to 0.
            if (tabName == null)
            {
                if (CurrentTab == -1)
                    CurrentTab = SettingsController.songListTab.CurrentValue;
                else if (++CurrentTab >= TabNames.Length)
                    CurrentTab = 0;
            }
            else
            {
                CurrentTab = Array.IndexOf(TabNames, tabName);
            }
        }

        // Filtering changed the visible set, so every cached tab is discarded, not only this one.
        if (isFiltered)
            ResetGroupCache();

        // Indices 13 to 16 are "Percentage" and the first three intensity tabs, which are
        // regrouped on every selection even when cached.
        if (groupsTypes[CurrentTab] == null || force || (CurrentTab >= 13 && CurrentTab <= 16))
        {
            switch (TabNames[CurrentTab])
            {
                case "Song":
                    CreateGroupsByProperty(x => x.Name.Text);
                    SortSubGroups(CreateSortFunction(MetadataType.Name));
                    break;
                case "Artist":
                    // CreateGroupsByProperty sorts the folders before relabelling them with the
                    // second extractor, so the first extractor decides the order and the second
                    // only the caption.
                    CreateGroupsByProperty(x => x.Artist.SortKey, x => x.Artist.Text);
                    SortSubGroups(CreateSortFunction(MetadataType.Name));
                    break;
                case "Artist - Album":
                    // Putting the year in the key orders an artist's albums by year, while the
                    // label leaves the year out.
                    CreateGroupsByProperty(x => x.Artist.Text + x.Year.Text + x.Album.Text, x => x.Artist.Text + " - " + x.Album.Text);
                    SortSubGroups((x, y) => x.albumTrack.CompareTo(y.albumTrack));
                    break;
                case "Album":
                    CreateGroupsByProperty(x => x.Album.SortKey, x => x.Album.Text);
                    SortSubGroups((x, y) => x.albumTrack.CompareTo(y.albumTrack));
                    break;
                case "Year":
                    CreateGroupsByProperty(x => x.Year.SortKey, x => x.Year.Text);
                    SortSubGroups(CreateSortFunction(MetadataType.Name));
                    break;
                case "Genre":
                    CreateGroupsByProperty(x => x.Genre.SortKey, x => x.Genre.Text);
                    SortSubGroups(CreateSortFunction(MetadataType.Name));
                    break;
                case "Charter":
                    CreateGroupsByProperty(x => x.Charter.SortKey, x => x.Charter.Text);
                    SortSubGroups(CreateSortFunction(MetadataType.Name));
                    break;
                case "Playlist":
                    SortByPlaylist();
                    break;
                case "Song Length":
                    SortBySongLength();
                    break;
                case "Date Added":
                    SortByDateAdded();
                    break;
                case "Source":
                    SortBySource();
                    break;
                case "Intensity - Lead Guitar":
                    SortByIntensity(Instrument.Guitar);
                    break;
                case "Intensity - Bass Guitar":
                    SortByIntensity(Instrument.Bass);
                    break;
                case "Intensity - 6 Fret Lead Guitar":
                    SortByIntensity(Instrument.GHLGuitar);
                    break;
                case "Intensity - 6 Fret Bass Guitar":
                    SortByIntensity(Instrument.GHLBass);
                    break;
                case "Intensity - 6 Fret Rhythm Guitar":
                    SortByIntensity(Instrument.GHLRhythm);
                    break;
                case "Intensity - 6 Fret Guitar Coop":
                    SortByIntensity(Instrument.GHLCoop);
                    break;
                case "Intensity - Rhythm Guitar":
                    SortByIntensity(Instrument.Rhythm);
                    break;
                case "Intensity - Guitar Coop":
                    SortByIntensity(Instrument.GuitarCoop);
                    break;
                case "Intensity - Keys":
                    SortByIntensity(Instrument.Keys);
                    break;
                case "Intensity - Drums":
                    SortByIntensity(Instrument.Drums);
                    break;
                case "Intensity - Pro Drums":
                    SortByIntensity(Instrument.ProDrums);
                    break;
                case "Play Count":
                    SortByPlayCount();
                    break;
                case "Stars Earned":
                    SortByStarsEarned();
                    break;
                case "Percentage":
                    SortByPercentage();
                    break;
            }
        }

        // Cleared only after regrouping, so a rebuild requested by RebuildCurrentTab is consumed
        // once.
        isFiltered = false;
        // Drops empty folders and reassigns BaseIndex values before the folders are published.
        RemoveEmptyGroups();
        CurrentGroups = groupsTypes[CurrentTab];
    }


    /// <summary>
    /// Builds one folder per distinct key over ActiveSongs in two passes: first it collects the
    /// keys and creates the folders, then it drops each song into its key's folder. Folders are
    /// ordered by FolderPath, with empty ones last, before the secondary extractor relabels each
    /// from its first song. Sets both CurrentGroups and the current tab's cache slot, which
    /// SortSubGroups relies on.
    /// </summary>
    private static void CreateGroupsByProperty(Func<SongEntry, string> extractor, Func<SongEntry, string> secondaryExtractor = null)
    {
        Dictionary<string, SongFolder> groupByValue = new Dictionary<string, SongFolder>();
        HashSet<string> allValues = new HashSet<string>();

        var iter = ActiveSongs.GetEnumerator();
        while (iter.MoveNext())
        {
            SongEntry song = iter.Current;
            allValues.Add(extractor(song));
        }

        List<SongFolder> allGroups = new List<SongFolder>(allValues.Count);
        foreach (var value in allValues)
        {
            var key = new SongFolder(value);
            groupByValue[value] = key;
            allGroups.Add(key);
        }

        allGroups.Sort((x, y) =>
        {
            bool yEmpty = string.IsNullOrEmpty(y.FolderPath);
            bool xEmpty = string.IsNullOrEmpty(x.FolderPath);
            if (yEmpty && xEmpty)
                return 0;
            if (yEmpty)
                return -1;
            if (xEmpty)
                return 1;
            return x.FolderPath.CompareTo(y.FolderPath);
        });

        // loop through the songs and put them into the groups
        iter = ActiveSongs.GetEnumerator();
        while (iter.MoveNext())
        {
            SongEntry song = iter.Current;
            string val = extractor(song);
            groupByValue[val].Songs.Add(song);
        }

        if (secondaryExtractor != null)
        {
            foreach (var grp in allGroups)
            {
                if (grp.Songs.Count > 0)
                {
                    var fsong = grp.Songs[0];
                    grp.FolderPath = secondaryExtractor(fsong);
                }
            }
        }

        CurrentGroups = allGroups;
        groupsTypes[CurrentTab] = allGroups;
    }

    /// <summary>
    /// Sorts the songs inside each folder of CurrentGroups, so it must run after
    /// CreateGroupsByProperty.
    /// </summary>
    private static void SortSubGroups(Func<SongEntry, SongEntry, int> sortFunc)
    {
        foreach (var group in CurrentGroups)
        {
            group.Songs.Sort((x, y) => sortFunc(x, y));
        }
    }

    private static Func<SongEntry, SongEntry, int> CreateSortFunction(MetadataType type)
    {
        return (x, y) => x.GetMetadata(type).CompareTo(y.GetMetadata(type));
    }

    /// <summary>
    /// Copies AllSongs and sorts the copy by checksum, leaving the order of AllSongs alone.
    /// </summary>
    public static void RebuildChecksumIndex()
    {
        SongsByChecksum = new List<SongEntry>(AllSongs);
        SongsByChecksum.Sort((x, y) => x.checksum.CompareTo(y.checksum));
    }

    /// <summary>
    /// Sorts visible songs longest first, with ties by name, and opens a folder whenever a song
    /// drops below the current folder's floor, which is rounded down to a whole 10 seconds.
    /// Example: 187500 ms gives 187 s, then 18, then 180000 ms, labelled 00:03:00; a song of 181000
    /// ms joins that folder, while one of 179999 ms opens 00:02:50.
    /// </summary>
    private static void SortBySongLength()
    {
        SongFolder currGroup = null;
        List<SongFolder> result = new List<SongFolder>();

        var timegroup_songs = GetFilteredSongs();
        // int.MaxValue makes the first song always open a folder.
        int lastLength = int.MaxValue;
        timegroup_songs.Sort(delegate (SongEntry x, SongEntry y)
        {
            int lengthValue = y.songLength.CompareTo(x.songLength);
            if (lengthValue != 0)
                return lengthValue;
            return x.Name.CompareTo(y.Name);
        });

        foreach (var song in timegroup_songs)
        {
            if (song.songLength < lastLength)
            {
                lastLength = song.songLength / 1000 / 10 * 10 * 1000;

                TimeSpan t = TimeSpan.FromMilliseconds(lastLength);

                currGroup = new SongFolder($"{t.Hours:D2}:{t.Minutes:D2}:{t.Seconds:D2}");
                result.Add(currGroup);
            }

            currGroup.Songs.Add(song);
        }

        groupsTypes[CurrentTab] = result;
    }

    /// <summary>
    /// Songs without the instrument go to a trailing "No Part" folder. The rest are sorted by
    /// descending intensity, then name, with one folder per distinct value.
    /// </summary>
    private static void SortByIntensity(Instrument instrument)
    {
        List<SongFolder> result = new List<SongFolder>();
        List<SongEntry> partSongs = new List<SongEntry>();
        List<SongEntry> noPartSongs = new List<SongEntry>();
        SongFolder currGroup = null;
        int lastIntensity = int.MaxValue;
        string intensity = Localization.Instance.TranslateText("Intensity");

        var iter = ActiveSongs.GetEnumerator();
        while (iter.MoveNext())
        {
            SongEntry song = iter.Current;
            if (!song.charts.HasInstrument(instrument))
                noPartSongs.Add(song);
            else
                partSongs.Add(song);
        }

        partSongs.Sort((x, y) =>
        {
            int intensityComparison = y.GetIntensity(instrument).CompareTo(x.GetIntensity(instrument));
            if (intensityComparison != 0)
                return intensityComparison;
            return x.Name.CompareTo(y.Name);
        });

        foreach (var song in partSongs)
        {
            int songIntensity = song.GetIntensity(instrument);
            // Once a negative intensity opens the "?" folder, lastIntensity stays negative and no
            // further folders open, so every later song joins "?". Because of the descending sort
            // these are the remaining negative values, so for example -1 and -2 end up together.
            if (songIntensity != lastIntensity && lastIntensity >= 0)
            {
                lastIntensity = songIntensity;
                currGroup = new SongFolder(songIntensity < 0 ? "?" : $"{songIntensity} {intensity}");
                result.Add(currGroup);
            }
            currGroup.Songs.Add(song);
        }

        if (noPartSongs.Count > 0)
            result.Add(new SongFolder(Localization.Instance.TranslateText("No Part")) { Songs = noPartSongs });

        groupsTypes[CurrentTab] = result;
    }

    /// <summary>
    /// Newest first, with ties by name; a new folder starts whenever the full DateTime differs from
    /// the previous song's, although the label shows only the date.
    /// </summary>
    private static void SortByDateAdded()
    {
        SongFolder curr_group = null;
        List<SongFolder> result = new List<SongFolder>();

        var datagroup_songs = GetFilteredSongs();
        DateTime lastDate = DateTime.MinValue;
        datagroup_songs.Sort(delegate (SongEntry x, SongEntry y)
        {
            int dateComparison = y.dateAdded.CompareTo(x.dateAdded);
            if (dateComparison != 0)
                return dateComparison;
            return x.Name.CompareTo(y.Name);
        });
        foreach (var song in datagroup_songs)
        {
            if (song.dateAdded != lastDate)
            {
                lastDate = song.dateAdded;
                curr_group = new SongFolder(lastDate.ToString("MMMM dd, yyyy"));
                result.Add(curr_group);
            }
            curr_group.Songs.Add(song);
        }
        groupsTypes[CurrentTab] = result;
    }

    /// <summary>
    /// One folder per distinct play count, highest first. Writes slot 11 directly rather than
    /// through CurrentTab, so RebuildOptionalGroups can refresh it while another tab is shown.
    /// </summary>
    private static void SortByPlayCount()
    {
        SongFolder currGroup = null;
        List<SongFolder> result = new List<SongFolder>();

        var playCountGroup_songs = GetFilteredSongs();
        int lastPlayCount = -1;
        playCountGroup_songs.Sort(delegate (SongEntry x, SongEntry y)
        {
            int playCountComparison = y.playCount.CompareTo(x.playCount);
            if (playCountComparison != 0)
                return playCountComparison;
            return x.Name.CompareTo(y.Name);
        });
        foreach (var song in playCountGroup_songs)
        {
            if (lastPlayCount != song.playCount)
            {
                lastPlayCount = song.playCount;
                currGroup = new SongFolder(lastPlayCount.ToString());
                result.Add(currGroup);
            }
            currGroup.Songs.Add(song);
        }


        groupsTypes[11] = result;
    }

    /// <summary>
    /// Eight fixed folders for 0 to 7 stars, filled from each song's star count for the local
    /// instrument and then reversed so 7 comes first. Empty ones are dropped only by
    /// RemoveEmptyGroups when this tab is selected. Writes slot 12.
    /// </summary>
    private static void SortByStarsEarned()
    {
        List<SongFolder> result = new List<SongFolder>(8);

        string star = Localization.Instance.TranslateText("Stars").ToUpperInvariant();
        for (int i = 0; i < 8; i++)
        {
            result.Add(new SongFolder($"{i} {star}"));
        }

        var instrument = GlobalVariables.instance.GetLocalInstrument();

        var iter = ActiveSongs.GetEnumerator();
        while (iter.MoveNext())
        {
            SongEntry song = iter.Current;
            result[song.scores.GetScore(instrument).Stars].Songs.Add(song);
        }

        result.Reverse();

        groupsTypes[12] = result;
    }

    /// <summary>
    /// Full-combo scores come first, then descending percent, then name. The leading full-combo
    /// songs form one folder; the percentage loop continues from the same i and opens a folder per
    /// distinct percent. Writes slot 13.
    /// </summary>
    private static void SortByPercentage()
    {
        var tosort_songs = GetFilteredSongs();
        Instrument instrument = GlobalVariables.instance.GetLocalInstrument();
        SongFolder currGroup = null;
        List<SongFolder> result = new List<SongFolder>();
        int lastPercent = -1;
        int i = 0;

        tosort_songs.Sort((x, y) =>
        {
            NoteRecord xScore = x.scores.GetScore(instrument);
            NoteRecord yScore = y.scores.GetScore(instrument);
            int diff = yScore.IsFullCombo.CompareTo(xScore.IsFullCombo);
            if (diff != 0)
                return diff;
            diff = yScore.Percent.CompareTo(xScore.Percent);
            if (diff == 0)
                return x.Name.CompareTo(y.Name);
            return diff;
        });

        if (tosort_songs.Count > 0 && tosort_songs[0].scores.GetScore(instrument).IsFullCombo)
        {
            // fc group
            currGroup = new SongFolder("FULL COMBO");
            for (; i < tosort_songs.Count; i++)
            {
                if (!tosort_songs[i].scores.GetScore(instrument).IsFullCombo)
                    break;
                currGroup.Songs.Add(tosort_songs[i]);
            }
        }
        if (currGroup != null)
            result.Add(currGroup);


        // percentages
        for (; i < tosort_songs.Count; i++)
        {
            var score = tosort_songs[i].scores.GetScore(instrument);
            if (lastPercent != score.Percent)
            {
                lastPercent = score.Percent;
                currGroup = new SongFolder($"{lastPercent}%");
                result.Add(currGroup);
            }
            currGroup.Songs.Add(tosort_songs[i]);
        }

        groupsTypes[13] = result;
    }

    /// <summary>
    /// A sources.txt in the persistent data folder takes precedence over the "sources" text asset
    /// bundled in Resources.
    /// </summary>
    private static void LoadSourceFile()
    {
        if (File.Exists(Path.Combine(Application.persistentDataPath, "sources.txt")))
        {
            StringHelpers.LoadSources(File.ReadAllText(Path.Combine(Application.persistentDataPath, "sources.txt")));
        }
        else
        {
            StringHelpers.LoadSources(Resources.Load<TextAsset>("sources").text);
        }
    }

    /// <summary>
    /// Songs whose iconName is not a known source are moved to a "No Source" folder at the end. The
    /// rest are sorted by iconName, then name, with one folder per iconName labelled by
    /// GetSourceName.
    /// </summary>
    private static void SortBySource()
    {
        var source_songs = GetFilteredSongs();
        List<SongEntry> removeNoSource = new List<SongEntry>();
        List<SongFolder> result = new List<SongFolder>();
        SongFolder currentGroup = null;
        string iconString = string.Empty;

        // We remove the noIcon for a ensured possition at the end
        foreach (var song in source_songs)
        {
            if (!Sources.HasSource(song.iconName))
                removeNoSource.Add(song);
        }
        source_songs.RemoveAll(removeNoSource.Contains);

        source_songs.Sort((x, y) =>
        {
            int iconComparison = x.iconName.CompareTo(y.iconName);
            if (iconComparison == 0)
                return x.Name.CompareTo(y.Name);
            return iconComparison;
        });
        foreach (var song in source_songs)
        {
            if (!iconString.Equals(song.iconName))
            {
                iconString = song.iconName;
                currentGroup = new SongFolder(StringHelpers.GetSourceName(iconString));
                result.Add(currentGroup);
            }
            currentGroup.Songs.Add(song);
        }

        // Added even when empty; RemoveEmptyGroups drops it if this tab is selected.
        SongFolder noSourceGroup = new SongFolder(Localization.Instance.TranslateText("No Source")) { Songs = removeNoSource };
        result.Add(noSourceGroup);

        groupsTypes[CurrentTab] = result;
    }

    private static void StripFolderDirectories()
    {
        foreach (var group in groupsTypes[CurrentTab])
        {
            group.StripDirectory();
        }
    }

    /// <summary>
    /// Regroups only the play count, stars and percentage tabs that already have a cache, since
    /// their folders depend on play counts and scores rather than on song metadata.
    /// </summary>
    public static void RebuildOptionalGroups()
    {
        if (groupsTypes[11] != null)
            SortByPlayCount();

        if (groupsTypes[12] != null)
            SortByStarsEarned();

        if (groupsTypes[13] != null)
            SortByPercentage();
    }

    /// <summary>
    /// Drops empty folders and assigns BaseIndex in order: the first folder starts at 0 and each
    /// next one at one past the previous folder's TotalCount. RemoveAt(i--) keeps the loop on the
    /// element that slid into the freed position.
    /// </summary>
    private static void RemoveEmptyGroups()
    {
        var tabGroups = groupsTypes[CurrentTab];
        int total = 0;
        for (int i = 0; i < tabGroups.Count; i++)
        {
            if (tabGroups[i].Songs.Count == 0)
            {
                tabGroups.RemoveAt(i--);
                continue;
            }
            tabGroups[i].BaseIndex = total;
            total = tabGroups[i].TotalCount + 1;
        }
    }

    /// <summary>
    /// Orders songs by track within each playlist, with ties by name; the folder labels then go
    /// through StripDirectory.
    /// </summary>
    private static void SortByPlaylist()
    {
        CreateGroupsByProperty(x => x.Playlist.SortKey, x => x.Playlist.Text);
        SortSubGroups((x, y) =>
        {
            int trackComparison = x.playlistTrack.CompareTo(y.playlistTrack);
            if (trackComparison == 0)
                return x.Name.CompareTo(y.Name);
            return trackComparison;
        });
        StripFolderDirectories();
    }

    /// <summary>
    /// Temporarily selects the Playlist slot, because SortByPlaylist writes through CurrentTab;
    /// only a playlist grouping that is already cached gets rebuilt.
    /// </summary>
    public static void RefreshPlaylistGroups()
    {
        int currIndex = CurrentTab;
        CurrentTab = 5;

        if (groupsTypes[5] != null)
        {
            SortByPlaylist();
        }

        CurrentTab = currIndex;

        if (currIndex == 5)
            CurrentGroups = groupsTypes[5];
    }

    /// <summary>
    /// Flat index of the first song in the folder after the one holding currentIndex; past the last
    /// folder it wraps to 1.
    /// </summary>
    public static int FindNextGroupIndex(int currentIndex)
    {
        int groupIndex = FindGroupIndex(currentIndex) + 1;
        if (groupIndex == CurrentGroups.Count)
            return 1;
        return CurrentGroups[groupIndex].BaseIndex + 1;
    }

    /// <summary>
    /// Same search as GetItemIndex, but returns 0 for a song that is in no folder.
    /// </summary>
    public static int GetSongPosition(SongEntry song)
    {
        foreach (var group in CurrentGroups)
        {
            int subIndex = group.Songs.IndexOf(song);
            if (subIndex >= 0)
                return group.BaseIndex + subIndex + 1;
        }
        return 0;
    }

    /// <summary>
    /// Linear search; returns -1 when the song is absent.
    /// </summary>
    public static int GetChecksumIndex(SongEntry song)
    {
        return SongsByChecksum.IndexOf(song);
    }

    /// <summary>
    /// For each type it writes one byte for the MetadataType and an Int32 count, then each text in
    /// index order as a BinaryWriter length-prefixed string.
    /// </summary>
    public static void WriteValues(BinaryWriter stream)
    {
        foreach (var kvp in metaLists)
        {
            stream.Write((byte) kvp.Key);
            stream.Write(kvp.Value.Count);

            foreach (var metaObject in kvp.Value)
            {
                stream.Write(metaObject.Text);
            }
        }
    }

    /// <summary>
    /// Reads exactly seven blocks, matching the seven types WriteValues emits; each entry's index
    /// is its position in the stream, which matches GetMetadataValue's numbering. A type byte that
    /// is not a key of metaLists makes the dictionary lookup throw.
    /// </summary>
    public static void ReadValuesFrom(BinaryReader stream)
    {
        for (int i = 0; i < 7; i++)
        {
            MetadataType type = (MetadataType) stream.ReadByte();
            var map = metaLists[type];

            int count = stream.ReadInt32();
            map.Clear();
            map.Capacity = count;

            for (int j = 0; j < count; j++)
            {
                map.Add(MetadataValue.Create(type, stream.ReadString(), j));
            }
        }
    }

    /// <summary>
    /// Sets isFiltered so SelectTab discards all cached tabs, then reselects the current tab by
    /// name so it does not cycle. Before any tab is chosen, passing null lets SelectTab take the
    /// saved setting.
    /// </summary>
    public static void RebuildCurrentTab()
    {
        isFiltered = true;

        SelectTab(CurrentTab < 0 ? null : TabNames[CurrentTab]);
    }
}
