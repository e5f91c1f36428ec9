/// <summary>
/// Chart section span in ticks and seconds; EndTime is Time plus Duration.
/// </summary>
public class Section
{
	public float Time;

	public float Duration;

	public uint Tick;

	public int TickLength;

	public uint EndTick;

	public int NoteCount;

	public float EndTime => Time + Duration;
}
