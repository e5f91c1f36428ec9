/// <summary>
/// Timed lane section built from one or two notes, exposing their combined fret mask.
/// </summary>
public class DrumLaneSection : INoteTiming
{
	public float Time { get; set; }

	public float Length { get; set; }

	public Note FirstNote;

	public Note SecondNote;

	public uint Tick { get; set; }

	public int TickLength;

	public bool IsDouble;

	/// <summary>
	/// FirstNote must be set. With no SecondNote the mask is FirstNote's alone; masks 0x1 and 0x4
	/// combine to 0x5.
	/// </summary>
	public ushort FretMask => (ushort)(FirstNote.FretMask | (SecondNote?.FretMask ?? 0));

	int INoteTiming.TickLength => TickLength;
}
