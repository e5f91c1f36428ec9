// What the note search helpers read of a timed chart object.
public interface INoteTiming
{
	uint Tick { get; }

	ushort FretMask { get; }

	int Sequence { get; }
}
