/// <summary>
/// A text event at a chart tick: phrase start, phrase end or lyric.
/// </summary>
public class ChartEvent
{
	public EventType Type;

	public uint Tick;

	public string Text;

	public ChartEvent(EventType type, uint tick, string text)
	{
		Type = type;
		Tick = tick;
		Text = text;
	}

	public enum EventType
	{
		PhraseStart,
		PhraseEnd,
		LyricText
	}
}
