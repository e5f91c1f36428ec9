/// <summary>
/// One lyric syllable with its text, start time and end time.
/// </summary>
public class LyricSyllable
{
	public string Text;

	public double StartTime;

	public double EndTime;
}
