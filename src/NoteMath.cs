/// <summary>
/// Bit helpers for note masks, and conversions between a note's time and its track position.
/// HighestBit, LowestBit and GetNthBit return bit values, not indices. GetSetBits yields indices,
/// while EnumerateBits yields the single-bit values.
/// </summary>
public static class NoteMath
{
	public static uint HighestBit(uint mask)
	{
		if (mask == 0)
		{
			return 0;
		}
		// Returns the value of the top bit: 0b0110 gives 4.
		uint bit = 1;
		while ((mask >>= 1) != 0)
		{
			bit <<= 1;
		}
		return bit;
	}

	public static uint LowestBit(uint mask)
	{
		// Two's-complement negation keeps only the lowest set bit: 12 (0b1100) gives 4.
		return mask & (uint)-(int)mask;
	}

	public static int PopCount(ushort mask)
	{
		return System.Numerics.BitOperations.PopCount(mask);
	}

	public static ushort GetNthBit(ushort mask, int n)
	{
		// Walks the set bits lowest first: mask 0b1011 with n 2 gives 8, and an n past the bit
		// count gives 0.
		BitSetEnumerator bits = EnumerateBits(mask).GetEnumerator();
		while (bits.MoveNext())
		{
			if (n-- == 0)
			{
				return bits.Current;
			}
		}
		return 0;
	}

	public static float TimeToPosition(float time, double now, float hitOffset, float speed)
	{
		// With time 2, now 1, speed 5 and offset 0.5 the position is 5.5; PositionToTime turns 5.5
		// back into 2.
		return (float)(time - now) * speed + hitOffset;
	}

	public static float PositionToTime(float position, double now, float hitOffset, float speed)
	{
		return (float)(now + (position - hitOffset) / speed);
	}

	public static NoteFlagBitIterator GetSetBits(ushort mask)
	{
		return new NoteFlagBitIterator(mask);
	}

	public static BitSet EnumerateBits(ushort mask)
	{
		return new BitSet(mask);
	}

	public readonly struct BitSet
	{
		private readonly ushort mask;

		public BitSet(ushort mask)
		{
			this.mask = mask;
		}

		public BitSetEnumerator GetEnumerator()
		{
			return new BitSetEnumerator(mask);
		}
	}

	public struct BitSetEnumerator
	{
		private ushort remaining;

		public BitSetEnumerator(ushort mask)
		{
			remaining = mask;
			Current = 0;
		}

		public ushort Current { get; private set; }

		public bool MoveNext()
		{
			if (remaining == 0)
			{
				return false;
			}
			Current = (ushort)LowestBit(remaining);
			// Removes the bit just yielded so the next call finds the next lowest one.
			remaining &= (ushort)~Current;
			return true;
		}
	}
}
