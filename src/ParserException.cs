/*
 * Exception for chart parsing failures that carries only a message.
 */
using System;

public class ParserException : Exception
{
	public ParserException(string message) : base(message)
	{
	}
}
