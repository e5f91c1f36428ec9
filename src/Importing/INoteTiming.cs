// What the note search helpers and the note renderers read of a timed chart object.
public interface INoteTiming
{
	uint Tick { get; }

	ushort FretMask { get; }

	int Sequence { get; }

	// In seconds.
	float Time { get; }

	float Length { get; }

	// The lanes it covers (the renderers' name for FretMask).
	ushort NoteType => FretMask;
}
