/// <summary>
/// Walks a SongEntry list in order, skipping entries marked filtered unless includeFiltered is set;
/// GetEnumerator returns a copy so foreach can use it directly.
/// </summary>
public struct SongEntryEnumerator {
	private int index;
	private readonly System.Collections.Generic.List<SongEntry> entries;
	private readonly int lastIndex;
	private readonly bool includeFiltered;
	public SongEntry Current => entries[index];

	public bool MoveNext()
	{
		index++;
		while (!includeFiltered && index <= lastIndex && entries[index].filtered)
		{
			index++;
		}
		if (index <= lastIndex)
		{
			return true;
		}
		return false;
	}

	public SongEntryEnumerator GetEnumerator()
	{
		return this;
	}

	public SongEntryEnumerator(System.Collections.Generic.List<SongEntry> entries, bool includeFiltered)
	{
		this.entries = entries;
		this.index = -1;
		// The end is fixed here, so entries added to the list later are not visited.
		this.lastIndex = entries.Count - 1;
		this.includeFiltered = includeFiltered;
	}
}
