/// <summary>
/// A named chart marker at a tick; reading time asks Owner, which must be set first.
/// </summary>
public class SongSection
{
	public Chart Owner;

	public string Name;

	public uint tick;

	public float time => Owner.GetTimeAtTick(tick);

	public SongSection(string name, uint tick)
	{
		Name = name;
		this.tick = tick;
	}
}
