/// <summary>
/// A tick span on a chart; Song must be set before Time is read.
/// </summary>
public class Bpm
{
	public Chart Song;

	public ChartParser Track;

	public uint Tick;

	public uint Length;

	public Bpm(uint tick, uint length)
	{
		Tick = tick;
		Length = length;
	}

	public float Time => Song.GetTimeAtTick(Tick);
}
