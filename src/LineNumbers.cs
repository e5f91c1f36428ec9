/// <summary>
/// Counts newlines before offset to give a 1-based line number; offsets past the text's end stop at
/// its end.
/// </summary>
public static class LineNumbers
{
	public static int GetLineNumber(string text, int offset)
	{
		int line = 1;
		for (int i = 0; i < offset && i < text.Length; i++)
		{
			if (text[i] == '\n')
			{
				line++;
			}
		}
		return line;
	}
}
