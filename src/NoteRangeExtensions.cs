/*
 * Search and range helpers for lists of timed note events, each with a tick, a fret mask and
 * sometimes a tick length. Forward searches walk the list from startIndex and stop at the first
 * event past a tick, so they rely on events being sorted by ascending tick. Backward searches walk
 * in reverse from startIndex. FindClosestIndex and FindClosestInWindow combine the two: they find
 * the first event after the tick, then search backward from there for the last event at or before
 * it, and compare the two.
 */
using System.Collections;
using System.Collections.Generic;
using StrikeCore.EnumerableRanges;
using static EnumerableRanges;

public static class NoteRangeExtensions {
	/// <summary>
	/// Matches by equal tick and equal fret mask rather than by reference, so a copy of a note
	/// finds the stored event.
	/// </summary>
	public static int FindNoteIndex<T>(this IList<T> events, Note note, int startIndex = 0)
		where T : class, INoteTiming {
		if (note == null) {
			return -1;
		}

		IndexedRangeEnumerator<T> enumerator = events.EnumerateRangeIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(int i, T current) = enumerator.Current;
			// A null entry ends the search and gives -1, even if a match lies beyond it.
			if (current == null) {
				break;
			}

			if (current.Tick == note.Tick && current.FretMask == note.FretMask) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Returns the index of the first event strictly after tickPosition; an event exactly at the
	/// tick is skipped.
	/// </summary>
	public static int FindNextIndex<T>(this IList<T> events, uint tickPosition, int startIndex = 0)
		where T : class, INoteTiming {
		IndexedRangeEnumerator<T> enumerator = events.EnumerateRangeIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(int i, T current) = enumerator.Current;
			if (current.Tick > tickPosition) {
				return i;
			}
		}

		// If nothing found, default back to 0
		return -1;
	}

	public static T FindNext<T>(this IList<T> events, uint tickPosition, int startIndex = 0)
		where T : class, INoteTiming {
		ValueRangeEnumerator<T> enumerator = events.EnumerateRange(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			T current = enumerator.Current;
			if (current.Tick > tickPosition) {
				return current;
			}
		}

		// If nothing found, default back to null
		return null;
	}

	/// <summary>
	/// Gives the index just before the first event strictly after tickPosition. If that first later
	/// event is at startIndex, the result is startIndex - 1.
	/// </summary>
	public static int FindIndexBeforeNext<T>(this IList<T> events, uint tickPosition, int startIndex = 0)
		where T : class, INoteTiming {
		IndexedRangeEnumerator<T> enumerator = events.EnumerateRangeIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(int i, T current) = enumerator.Current;
			if (current.Tick > tickPosition) {
				return i - 1;
			}
		}

		// If nothing found, default back to -1
		return -1;
	}

	public static int FindPreviousIndex<T>(this IList<T> events, uint tickPosition, int startIndex = int.MaxValue, bool inclusive = false) where T : class, INoteTiming {
		IndexedRangeEnumerator<T> enumerator = events.EnumerateRangeReversedIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(int i, var current) = enumerator.Current;
			// Without inclusive, an event exactly at tickPosition is passed over, so the match
			// must be strictly earlier.
			if (current.Tick < tickPosition || (current.Tick <= tickPosition & inclusive)) {
				return i;
			}
		}

		// If nothing found, default back to -1
		return -1;
	}

	public static T FindPrevious<T>(this IList<T> events, uint tickPosition, int startIndex = int.MaxValue, bool inclusive = false) where T : class, INoteTiming {
		ValueRangeEnumerator<T> enumerator = events.EnumerateRangeReversed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			var current = enumerator.Current;
			if (current.Tick < tickPosition || (current.Tick <= tickPosition & inclusive)) {
				return current;
			}
		}

		// If nothing found, default back to null
		return null;
	}

	public static int FindClosestIndex<T>(this IList<T> events, uint tickPosition, int startIndex = 0) where T : class, INoteTiming {
		int nextIndex = FindNextIndex(events, tickPosition, startIndex);
		// With no later event, the backward search starts at the last element so that every
		// earlier event is still considered.
		int searchStartIndex = nextIndex == -1 ? events.Count - 1 : nextIndex;

		// Get last element at or before tick position
		int previousIndex = events.FindPreviousIndex(tickPosition, searchStartIndex, true);

		if (previousIndex == -1 && nextIndex == -1) {
			return -1;
		} else if (nextIndex == -1) {
			return previousIndex;
		} else if (previousIndex == -1) {
			return nextIndex;
		} else {
			T previous = events[previousIndex];

			// Both subtractions stay non-negative: next is strictly after the tick and previous is
			// at or before it. With tick 100, previous 90 and next 110, both distances are 10, so
			// the tie goes to next. With previous at 95, 10 > 5 picks previous.
			if (events[nextIndex].Tick - tickPosition > tickPosition - previous.Tick) {
				return previousIndex;
			} else {
				return nextIndex;
			}
		}
	}

	public static T FindClosestInWindow<T>(this IList<T> events, uint tickPosition, uint windowStart, uint windowEnd, int startIndex = 0) where T : class, INoteTiming {
		// Get first element after tick position
		int nextIndex = FindNextIndex(events, tickPosition, startIndex);
		int searchStartIndex = nextIndex == -1 ? events.Count - 1 : nextIndex;

		// Get last element at or before tick position
		int previousIndex = events.FindPreviousIndex(tickPosition, searchStartIndex, true);

		if (previousIndex == -1 && nextIndex == -1) {
			return null;
		} else if (nextIndex == -1) {
			return events[previousIndex];
		} else if (previousIndex == -1) {
			return events[nextIndex];
		} else {
			T previous = events[previousIndex];
			T next = events[nextIndex];

			// The window bounds are inclusive. A candidate is dropped only when it lies outside
			// its side, so with both in the window the nearer one wins as in FindClosestIndex.
			bool previousOutOfWindow = windowStart > previous.Tick;
			bool nextOutOfWindow = windowEnd < next.Tick;
			if (previousOutOfWindow && nextOutOfWindow) {
				return null;
			} else if (previousOutOfWindow) {
				return next;
			} else if (nextOutOfWindow) {
				return previous;
			} else if (next.Tick - tickPosition > tickPosition - previous.Tick) {
				return previous;
			} else {
				return next;
			}
		}
	}

	public static int FindNextIndexWithFret<T>(this IList<T> events, uint tickPosition, ushort fretMask, int startIndex = 0) where T : class, INoteTiming {
		var enumerator = events.EnumerateRangeIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(int i, T current) = enumerator.Current;
			// An event at exactly tickPosition counts only if it is not the one at startIndex. It
			// matches when it shares at least one fret bit with fretMask.
			if (current.Tick > tickPosition || (current.Tick == tickPosition && i != startIndex)) {
				if ((fretMask & current.FretMask) != 0) {
					return i;
				}
			}
		}

		// If nothing found, default back to -1
		return -1;
	}

	public static IEnumerable<(int i, T e)> EnumerateIndexedTickRange<T>(this IList<T> events, uint tickPosition, uint endTick, int startIndex = 0) where T : class, INoteTiming {
		uint currentTickPosition = tickPosition;
		uint rangeEndTick = endTick;

		IndexedRangeEnumerator<T> enumerator = events.EnumerateRangeIndexed(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			(var index, var current) = enumerator.Current;
			if (current == null) {
				continue;
			}

			if (current.Tick >= currentTickPosition) {
				// The end tick is exclusive except for zero-length events sitting exactly on it.
				// With range 0 to 480, a zero-length event at 480 is yielded, but one of length
				// 120 at 480 is not.
				if (current.Tick < rangeEndTick || (current.Tick == rangeEndTick && current.TickLength == 0)) {
					yield return (index, current);
					continue;
				}
			}

			// Events before the start fall through without breaking. The loop ends only once ticks
			// pass the end.
			if (current.Tick > rangeEndTick) {
				break;
			}
		}
	}

	public static IEnumerable<T> EnumerateTickRange<T>(this IList<T> events, uint tickPosition, uint tickLength, int startIndex = 0) where T : class, INoteTiming {
		uint currentTickPosition = tickPosition;
		// The end is derived from the start plus length, unlike EnumerateIndexedTickRange, which
		// takes the end tick directly.
		uint rangeEndTick = tickPosition + tickLength;

		ValueRangeEnumerator<T> enumerator = events.EnumerateRange(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			var current = enumerator.Current;
			if (current == null) {
				continue;
			}

			if (current.Tick >= currentTickPosition) {
				if (current.Tick < rangeEndTick || (current.Tick == rangeEndTick && current.TickLength == 0)) {
					yield return current;
					continue;
				}
			}

			if (current.Tick > rangeEndTick) {
				break;
			}
		}
	}

	public static ushort GetHeldFrets(this IList<Note> events, uint tickPosition, int startIndex = 0) {
		ushort heldFrets = 0;
		ValueRangeEnumerator<Note> enumerator = events.EnumerateRange(startIndex).GetEnumerator();
		while (enumerator.MoveNext()) {
			Note current = enumerator.Current;

			if (current.Tick > tickPosition) {
				break;
			}

			// A note counts as held through its final tick inclusive. A note at 100 with length 50
			// is held at 150, so its frets are ORed into the result.
			if (current.Tick <= tickPosition && current.Tick + current.TickLength >= tickPosition) {
				heldFrets |= current.FretMask;
			}
		}

		return heldFrets;
	}
}
