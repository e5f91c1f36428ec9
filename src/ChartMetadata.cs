/// <summary>
/// A plain holder for per-chart timing, HOPO and end settings, with no behavior.
/// </summary>
public class ChartMetadata
{
    public bool HasEighthnoteHopo;

    public int MultiplierNote;

    public int HopoFrequency;

    public int Delay;

    public int VideoStartTime;

    public double SongEndTime;

    public bool EndEvents;
}
