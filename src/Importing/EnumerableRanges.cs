using System.Collections.Generic;

public static class EnumerableRanges
{
	// The items from index start up to end (exclusive), the end clamped to the list.
	public static StrikeCore.EnumerableRanges.ValueRange<T> EnumerateRange<T>(IList<T> items, int start, int end)
	{
		return new StrikeCore.EnumerableRanges.ValueRange<T>(items, start, end, false);
	}
}
