/// <summary>
/// Timing of a note in ticks and seconds plus its fret mask; NoteType defaults to the fret mask.
/// </summary>
public interface INoteTiming
{
	uint Tick { get; }

	ushort FretMask { get; }

	int TickLength { get; }

	float Time { get; }

	float Length { get; }

	ushort NoteType => FretMask;
}
