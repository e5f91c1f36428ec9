/*
 * Reads typed values from a byte array at a given offset, copies raw blocks into arrays, reverses
 * byte order, and builds two 64-bit values that it mixes and writes into a span. Each ref-offset
 * overload calls its fixed-offset twin and then advances the cursor by the bytes used, so a caller
 * can pass one int offset through a sequence of reads.
 */
using System;
using System.Runtime.CompilerServices;

public static class ByteArrayExtensions
{
    public static void SwapNibbles(ref ulong left, ref ulong right)
    {
        // The loop bound reads left and right again on every pass, so the body's changes alter the
        // limit. It runs 1 to 64 times, and each pass moves the 4-bit window by only one bit, so
        // windows overlap.
        for (int i = 0; i <= (int)((left ^ right) & 63u); i++)
        {
            ulong num = left & (15uL << i);
            ulong num2 = right & (15uL << i);
            // XOR flips the window bits rather than clearing them, and then the other value's
            // captured bits are ORed in.
            left ^= 15uL << i;
            right ^= 15uL << i;
            left |= num2;
            right |= num;
        }
    }

    public static ulong CreateConstant(int seed)
    {
        // The divisor is the seed shifted left 19 bits and truncated to 32 bits.
        ulong num = ulong.MaxValue / (uint)(seed << 19);
        ulong num2 = num & 0xFF00FF00FF00FF00uL;
        ulong num3 = num & 0x00FF00FF00FF00FFuL;
        // In each 16-bit lane the high byte moves down one bit and the low byte moves up one bit,
        // and the two halves are then XORed together.
        num2 >>= 1;
        num3 <<= 1;
        return NextLcg(num2 ^ num3);
    }

    public static ulong NextLcg(ulong value)
    {
        // The multiply-add wraps modulo 2^64.
        return value * 1664525 + 1013904223;
    }

    public static void WriteAndAdvance<T>(Span<byte> destination, T value, ref int offset)
    {
        // Writes sizeof(T) bytes at offset in machine byte order, with no alignment requirement.
        Unsafe.WriteUnaligned(ref destination[offset], value);
        offset += Unsafe.SizeOf<T>();
    }

    public static void WritePair(ulong first, ulong second, Span<byte> destination)
    {
        int offset = 0;
        // The first value fills bytes 0-7 and the second fills bytes 8-15, so destination needs at
        // least 16 bytes.
        WriteAndAdvance(destination, first, ref offset);
        WriteAndAdvance(destination, second, ref offset);
    }

    public static void WriteMixedConstants(Span<byte> destination)
    {
        ulong first = CreateConstant(5);
        ulong second = CreateConstant(11);
        SwapNibbles(ref first, ref second);
        WritePair(first, second, destination);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint ReverseBytes32(uint value)
    {
        // Swaps adjacent bytes, then swaps the 16-bit halves: 0x11223344 becomes 0x22114433, then
        // 0x44332211.
        value = (value << 8) & 0xFF00FF00u | (value >> 8) & 0xFF00FFu;
        return (value << 16) | (value >> 16);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ulong ReverseBytes64(ulong value)
    {
        // Each 32-bit half is reversed and the two halves trade places.
        return ((ulong)ReverseBytes32((uint)value) << 32) | ReverseBytes32((uint)(value >> 32));
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long ReadInt64(this byte[] buffer, int offset)
    {
        return (long)ReadUInt64(buffer, offset);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ReadInt32(this byte[] buffer, int offset)
    {
        return (int)ReadUInt32(buffer, offset);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static sbyte ReadSByte(this byte[] buffer, int offset)
    {
        return (sbyte)buffer[offset];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static ulong ReadUInt64(this byte[] buffer, int offset)
    {
        // Reinterprets the eight bytes starting at offset in machine byte order.
        return Unsafe.As<byte, ulong>(ref buffer[offset]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint ReadUInt32(this byte[] buffer, int offset)
    {
        return Unsafe.As<byte, uint>(ref buffer[offset]);
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int CopyBlock(this byte[] buffer, int offset, byte[] destination, uint count)
    {
        // Returning before destination[0] is touched lets an empty destination pass when count is
        // zero.
        if (count == 0)
        {
            return 0;
        }
        // Always fills destination from index 0, not from a running position.
        Unsafe.CopyBlockUnaligned(ref destination[0], ref buffer[offset], count);
        return (int)count;
    }

    public static unsafe int CopyArray<T>(this byte[] buffer, int offset, T[] destination, uint count) where T : unmanaged
    {
        // The result counts bytes, not elements: three ints give 12, which is what the advancing
        // overload adds to offset.
        int byteCount = Unsafe.SizeOf<T>() * (int)count;
        if (byteCount == 0)
        {
            return 0;
        }
        Unsafe.CopyBlockUnaligned(ref Unsafe.As<T, byte>(ref destination[0]), ref buffer[offset], (uint)byteCount);
        return byteCount;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static long ReadInt64(this byte[] buffer, ref int offset)
    {
        long result = ReadInt64(buffer, offset);
        offset += 8;
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static int ReadInt32(this byte[] buffer, ref int offset)
    {
        int result = ReadInt32(buffer, offset);
        offset += 4;
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static sbyte ReadSByte(this byte[] buffer, ref int offset)
    {
        sbyte result = ReadSByte(buffer, offset);
        offset++;
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static uint ReadUInt32(this byte[] buffer, ref int offset)
    {
        uint result = ReadUInt32(buffer, offset);
        offset += 4;
        return result;
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static byte ReadByte(this byte[] buffer, ref int offset)
    {
        // The post-increment returns the byte at the old offset and then moves the cursor by one.
        return buffer[offset++];
    }

    [MethodImpl(MethodImplOptions.AggressiveInlining)]
    public static void CopyBlockAdvance(this byte[] source, ref int offset, byte[] destination, uint count)
    {
        offset += CopyBlock(source, offset, destination, count);
    }

    public static void CopyArrayAdvance<T>(this byte[] source, ref int offset, T[] destination, uint count) where T : unmanaged
    {
        offset += CopyArray(source, offset, destination, count);
    }
}
