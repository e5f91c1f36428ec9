/// <summary>
/// Chart marker that pairs a tick with text; the constructor leaves Song and Track unset.
/// </summary>
public class CodaMarker
{
	public Chart Song;

	public ChartParser Track;

	public uint Tick;

	public string Text;

	public CodaMarker(uint tick, string text)
	{
		Tick = tick;
		Text = text;
	}
}
