/// <summary>
/// Phrase span on a chart: start tick, length, a double flag and links to its song and track.
/// </summary>
public class PhraseMarker
{
	public Chart Song;

	public ChartParser Track;

	public uint Tick;

	public uint Length;

	public bool IsDouble;

	public PhraseMarker(uint tick, uint length, bool isDouble)
	{
		Tick = tick;
		Length = length;
		IsDouble = isDouble;
	}
}
