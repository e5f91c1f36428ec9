/// <summary>
/// A tick span whose chart and parser references are set after construction.
/// </summary>
public class ChartLane
{
	public Chart Song;

	public ChartParser Track;

	public uint Tick;

	public uint Length;

	public ChartLane(uint tick, uint length)
	{
		Tick = tick;
		Length = length;
	}
}
