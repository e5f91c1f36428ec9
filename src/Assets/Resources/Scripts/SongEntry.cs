public class SongEntry
{
    public string Name_StrippedTags = string.Empty;

    public string checksumString = string.Empty;

    public bool isMIDIChart;

    public bool forceFiveLane;

    // The song's offset in milliseconds; a chart's own Offset fills it when it is 0.
    public int SongOffset;
}
