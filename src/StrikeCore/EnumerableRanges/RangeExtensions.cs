/*
 * Extension methods that let a foreach walk part of a list, forward from a start index or
 * backward, with or without each item's index. The range types are structs whose GetEnumerator
 * hands foreach a ValueRangeEnumerator built from the list, start, end and direction.
 * IndexedRangeEnumerator wraps that enumerator and pairs its Index with its Current.
 */
using System.Collections.Generic;
using static EnumerableRanges;

namespace StrikeCore.EnumerableRanges
{
	public static class RangeExtensions
	{
		public static IndexedRange<T> EnumerateRangeIndexed<T>(this IList<T> items, int start)
		{
			// A forward range ends at items.Count as it is at the time of the call.
			return new IndexedRange<T>(new ValueRange<T>(items, start, items.Count, false));
		}

		public static IndexedRange<T> EnumerateRangeReversedIndexed<T>(this IList<T> items, int start = int.MaxValue)
		{
			// A reversed range passes -1 as the end, and its start defaults to int.MaxValue when
			// none is given.
			return new IndexedRange<T>(new ValueRange<T>(items, start, -1, true));
		}

		public static ValueRange<T> EnumerateRange<T>(this IList<T> items, int start)
		{
			return new ValueRange<T>(items, start, items.Count, false);
		}

		public static ValueRange<T> EnumerateRangeReversed<T>(this IList<T> items, int start = int.MaxValue)
		{
			return new ValueRange<T>(items, start, -1, true);
		}
	}

	public readonly struct ValueRange<T>
	{
		private readonly ValueRangeEnumerator<T> enumerator;

		public ValueRange(IList<T> items, int start, int end, bool reversed)
		{
			enumerator = new ValueRangeEnumerator<T>(items, start, end, reversed);
		}

		public ValueRangeEnumerator<T> GetEnumerator()
		{
			return enumerator;
		}
	}

	public readonly struct IndexedRange<T>
	{
		private readonly ValueRange<T> range;

		public IndexedRange(ValueRange<T> range)
		{
			this.range = range;
		}

		public IndexedRangeEnumerator<T> GetEnumerator()
		{
			return new IndexedRangeEnumerator<T>(range.GetEnumerator());
		}
	}

	public struct IndexedRangeEnumerator<T>
	{
		private ValueRangeEnumerator<T> values;

		public IndexedRangeEnumerator(ValueRangeEnumerator<T> values)
		{
			this.values = values;
		}

		/// <summary>
		/// Read after MoveNext, so the index and the item belong to the same step.
		/// </summary>
		public (int, T) Current => (values.Index, values.Current);

		public bool MoveNext()
		{
			return values.MoveNext();
		}
	}
}
