/*
 * Range helpers over lists. EnumerateRange wraps a forward StrikeCore range, and
 * ValueRangeEnumerator walks indexes forward or backward with clamped bounds.
 */
using System.Collections.Generic;

public static class EnumerableRanges
{
	public static StrikeCore.EnumerableRanges.ValueRange<T> EnumerateRange<T>(IList<T> items, int start, int end)
	{
		return new StrikeCore.EnumerableRanges.ValueRange<T>(items, start, end, false);
	}

	public struct ValueRangeEnumerator<T>
	{
		private readonly IList<T> items;

		private readonly int end;

		private readonly int step;

		private int index;

		/// <summary>
		/// The index starts one step before start, so the first MoveNext lands on start, and end is
		/// excluded in both directions. Going forward with Count 5, start 2 and end 10, end becomes
		/// 5 and the walk yields 2, 3 and 4. Reversed with start 10 and end -1, it yields 4 down to
		/// 0.
		/// </summary>
		public ValueRangeEnumerator(IList<T> items, int start, int end, bool reversed)
		{
			this.items = items;
			step = reversed ? -1 : 1;
			this.end = reversed ? end : System.Math.Min(end, items.Count);
			index = (reversed ? System.Math.Min(start, items.Count - 1) : System.Math.Max(start, 0)) - step;
		}

		public int Index => index;

		public T Current => items[index];

		public bool MoveNext()
		{
			index += step;
			return step > 0 ? index < end : index > end && index >= 0;
		}
	}
}
