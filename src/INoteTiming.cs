public interface INoteTiming
{
	uint Tick { get; }

	ushort FretMask { get; }

	int Sequence { get; }

	float Time { get; }

	float Length { get; }

	ushort NoteType => FretMask;
}
