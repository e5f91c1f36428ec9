/*
 * Builds a named regex group that matches a prefix literally; for example, ("[", "open") gives
 * (?<open>\[).
 */
using System.Text.RegularExpressions;

public static class EventNameFormatter
{
	public static string FormatEventName(string prefix, string groupName)
	{
		return "(?<" + groupName + ">" + Regex.Escape(prefix) + ")";
	}

	public static string FormatEventName(char prefix, string groupName)
	{
		return FormatEventName(prefix.ToString(), groupName);
	}
}
