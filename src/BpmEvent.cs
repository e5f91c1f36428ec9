/// <summary>
/// A tempo value at a tick; Owner and Time are assigned separately.
/// </summary>
public class BpmEvent
{
	public Chart Owner;

	public uint Tick;

	public float Time;

	public uint Bpm;

	public BpmEvent(uint tick, uint bpm)
	{
		Tick = tick;
		Bpm = bpm;
	}
}
