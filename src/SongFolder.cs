/*
 * Groups song entries under a folder path and tracks whether the group is collapsed, so callers
 * can count visible rows.
 */
using System.Collections.Generic;
using System.IO;

public class SongFolder
{

    string _name;
    public List<SongEntry> Songs;
    public bool IsCollapsed;
    public int BaseIndex;

    public void StripDirectory()
    {
        if (SettingsController.showFullPath)
            return;

        // Keeps only the text after the last directory separator; a name without one stays
        // unchanged.
        int separatorIndex = FolderPath.LastIndexOf(Path.DirectorySeparatorChar);

        if (separatorIndex != -1)
            FolderPath = FolderPath.Remove(0, separatorIndex + 1);
    }

    public string FolderPath
    {
        get
        {
            return _name;
        }
        set
        {
            _name = value;
        }
    }

    public SongFolder(string name)
    {
        FolderPath = name;
        Songs = new List<SongEntry>();
    }

    public int TotalCount
    {
        get
        {
            // Songs count only while expanded: BaseIndex 5 with 3 songs gives 8, or 5 when
            // collapsed.
            return BaseIndex + ((IsCollapsed) ? 0 : Songs.Count);
        }
    }

    public int ToggleCollapsed()
    {
        IsCollapsed = !IsCollapsed;
        // Returns the change in visible rows: plus Songs.Count on expanding, minus it on
        // collapsing.
        return ((!IsCollapsed) ? 1 : -1) * Songs.Count;
    }

}
