/// <summary>
/// Time signature change at a tick: numerator and denominator, with its owning chart and time.
/// </summary>
public class RhythmEvent
{
	public Chart Owner;

	public uint Tick;

	public float Time;

	public uint Numerator;

	public uint Denominator;

	public RhythmEvent(uint tick, uint numerator, uint denominator)
	{
		Tick = tick;
		Numerator = numerator;
		Denominator = denominator;
	}
}
