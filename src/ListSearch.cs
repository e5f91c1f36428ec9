/*
 * Binary search that returns the last item whose key is at or below key, or default when none is.
 * The list must be sorted by keyOf; for keys [1,5,9] and key 6 it returns the item keyed 5.
 */
using System;
using System.Collections.Generic;

public static class ListSearch
{
	public static TItem FindLastAtOrBefore<TItem, TList>(TList list, uint key, Func<TItem, uint> keyOf) where TList : IList<TItem>
	{
		int low = 0;
		int high = list.Count - 1;
		int found = -1;
		while (low <= high)
		{
			int middle = (low + high) / 2;
			if (keyOf(list[middle]) <= key)
			{
				found = middle;
				low = middle + 1;
			}
			else
			{
				high = middle - 1;
			}
		}
		return found == -1 ? default(TItem) : list[found];
	}
}
