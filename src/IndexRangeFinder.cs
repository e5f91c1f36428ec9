/*
 * Binary searches over lists sorted by ascending Tick, reading Tick through a getter compiled once
 * for each element type.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

public static class IndexRangeFinder
{
	/// <summary>
	/// Returns the span of items whose Tick equals tick. Example: ticks [0,10,10,20] with tick 10
	/// gives (1,3).
	/// </summary>
	public static (int, int) FindRange<T>(uint tick, List<T> items)
	{
		return FindRange(items, tick, tick);
	}

	public static (int, int) FindRange<T>(List<T> items, uint startTick, uint endTick)
	{
		int start = FindFirstIndexAfter(items, startTick, false);
		int end = FindFirstIndexAfter(items, endTick, true);
		// Math.Max turns an endTick below startTick into the empty range (start,start).
		return (start, Math.Max(start, end));
	}

	public static int FindLastIndexAtOrBefore<T>(uint tick, List<T> items)
	{
		// Returns -1 when the list is empty or every item lies after tick.
		return FindFirstIndexAfter(items, tick, true) - 1;
	}

	private static int FindFirstIndexAfter<T>(List<T> items, uint tick, bool inclusive)
	{
		Func<T, uint> tickOf = TickOf<T>.Get;
		int low = 0;
		int high = items.Count;
		while (low < high)
		{
			int middle = (low + high) / 2;
			uint middleTick = tickOf(items[middle]);
			// With inclusive set, equal ticks move low past them, giving the first index after
			// tick instead of the first at or after it.
			if (middleTick < tick || (inclusive && middleTick == tick))
			{
				low = middle + 1;
			}
			else
			{
				high = middle;
			}
		}
		return low;
	}

	/// <summary>
	/// Caches one compiled Tick getter per T; building it throws when T has no usable Tick member.
	/// </summary>
	private static class TickOf<T>
	{
		public static readonly Func<T, uint> Get = Build();

		private static Func<T, uint> Build()
		{
			ParameterExpression item = Expression.Parameter(typeof(T));
			return Expression.Lambda<Func<T, uint>>(Expression.PropertyOrField(item, "Tick"), item).Compile();
		}
	}
}
