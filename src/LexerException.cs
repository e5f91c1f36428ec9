/// <summary>
/// Parser exception for chart lexing errors, with a default message when none is given.
/// </summary>
public class LexerException : ParserException
{
	public LexerException() : base("Unexpected chart data.")
	{
	}

	public LexerException(string message) : base(message)
	{
	}
}
