/*
 * Enumerates the indices of the set bits in a 16-bit mask, lowest first. GetEnumerator returns a
 * copy of the struct, so foreach can use it.
 */
using System.Numerics;

public struct NoteFlagBitIterator
{
    private ushort remaining;

    public NoteFlagBitIterator(ushort mask)
    {
        remaining = mask;
        Current = -1;
    }

    public int Current { get; private set; }

    public NoteFlagBitIterator GetEnumerator()
    {
        return this;
    }

    public bool MoveNext()
    {
        if (remaining == 0)
        {
            return false;
        }
        Current = BitOperations.TrailingZeroCount(remaining);
        // Clears the lowest set bit: 0b1010 yields index 1, then index 3.
        remaining &= (ushort)(remaining - 1);
        return true;
    }
}
