/// <summary>
/// Text event tied to a difficulty index and a tick; the constructor leaves Song unset.
/// </summary>
public class DrumEvent
{
	public Chart Song;

	public int DifficultyIndex;

	public string Text;

	public uint Tick;

	public DrumEvent(int difficultyIndex, string text, uint tick)
	{
		DifficultyIndex = difficultyIndex;
		Text = text;
		Tick = tick;
	}
}
