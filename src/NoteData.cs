/// <summary>
/// A single timed note whose type and fret mask are always the same constant, which has only its
/// highest bit set.
/// </summary>
public class NoteData : INoteTiming {
    public const ushort DefaultNoteType = 0b_1000_0000_0000_0000;
    public ushort NoteType => DefaultNoteType;
    public float Time { get; set; }
    public float Length { get; set; }

    public uint Tick { get; set; }

    public int TickLength { get; set; }

    ushort INoteTiming.FretMask => NoteType;
}
