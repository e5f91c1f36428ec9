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

        int lio = FolderPath.LastIndexOf(Path.DirectorySeparatorChar);

        if (lio != -1)
            FolderPath = FolderPath.Remove(0, lio + 1);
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

    public SongFolder(string _name)
    {
        FolderPath = _name;
        Songs = new List<SongEntry>();
    }

    public int TotalCount
    {
        get
        {
            return BaseIndex + ((IsCollapsed) ? 0 : Songs.Count);
        }
    }

    public int ToggleCollapsed()
    {
        IsCollapsed = !IsCollapsed;
        return ((!IsCollapsed) ? 1 : -1) * Songs.Count;
    }

}
