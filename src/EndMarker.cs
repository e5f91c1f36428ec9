/// <summary>
/// Named marker at a chart tick; the constructor leaves Owner unset.
/// </summary>
public class EndMarker
{
	public Chart Owner;

	public string Name;

	public uint Tick;

	public EndMarker(string name, uint tick)
	{
		Name = name;
		Tick = tick;
	}
}
