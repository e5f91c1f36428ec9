// A lexing error is a kind of parse error: Chart skips an unknown track by catching ParserException.
public class LexerException : ParserException
{
	public LexerException() : base("Unexpected chart data.")
	{
	}

	public LexerException(string message) : base(message)
	{
	}
}
