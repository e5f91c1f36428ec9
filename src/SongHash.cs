/*
 * Stores a 16-byte hash as two 64-bit halves in big-endian order: byte 0 is the top byte of high
 * and byte 15 is the bottom byte of low. ToArray and SetData undo each other, so a hash survives
 * the trip through byte arrays, network messages and hex strings. CompareTo orders by high and
 * then low, which matches a byte-by-byte comparison of the array.
 */
using System;
using System.Globalization;

public struct SongHash : IComparable<SongHash>, IEquatable<SongHash>
{
    private ulong high;

    private ulong low;

    public byte[] ToArray()
    {
        byte[] data = new byte[16];
        for (int i = 0; i < 8; i++)
        {
            data[i] = (byte)(high >> (56 - 8 * i));
            data[8 + i] = (byte)(low >> (56 - 8 * i));
        }
        return data;
    }

    /// <summary>
    /// data must hold at least 16 bytes.
    /// </summary>
    public void SetData(byte[] data)
    {
        high = 0;
        low = 0;
        for (int i = 0; i < 8; i++)
        {
            high = (high << 8) | data[i];
            low = (low << 8) | data[8 + i];
        }
    }

    public void SetData(string hex)
    {
        byte[] data = new byte[16];
        // A hex string shorter than 32 characters leaves the remaining bytes at zero, and an odd
        // last character is ignored.
        for (int i = 0; i < 16 && 2 * i + 1 < hex.Length; i++)
        {
            data[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
        }
        SetData(data);
    }

    public int CompareTo(SongHash other)
    {
        int result = high.CompareTo(other.high);
        return result != 0 ? result : low.CompareTo(other.low);
    }

    public bool Equals(SongHash other)
    {
        return high == other.high && low == other.low;
    }

    public override bool Equals(object obj)
    {
        return obj is SongHash other && Equals(other);
    }

    public override int GetHashCode()
    {
        return (high ^ low).GetHashCode();
    }

    public override string ToString()
    {
        return HashHex.ToHexString(ToArray());
    }
}
