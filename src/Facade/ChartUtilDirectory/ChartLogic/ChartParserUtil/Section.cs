// A solo section of a track.
public class Section
{
	public float Time;

	public float Duration;

	public uint Tick;

	public int TickLength;

	public uint EndTick;

	public int NoteCount;

	// SoloCounter's names: the solo's notes, and the time it ends.
	public int soloSize => NoteCount;

	public float initialTransformY => Time + Duration;
}
