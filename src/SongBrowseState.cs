/*
 * Packs a list of true/false flags into bits, eight per byte, and sends them as one message. A
 * writer calls Clear and then AddFlag for each flag; a reader calls ResetReader and then
 * ReadNextFlag in the same order.
 */
using LiteNetLib.Utils;

public class SongBrowseState : INetMessage
{
    public int Count;

    private byte[] flags = new byte[0];

    private int readIndex;

    public EventCode Code => EventCode.SongAvailability;

    public void Clear()
    {
        Count = 0;
        readIndex = 0;
    }

    public void AddFlag(bool flag)
    {
        if (Count / 8 >= flags.Length)
        {
            // The buffer grows before the first bit of a new byte is needed: from empty it becomes
            // 8 bytes, then 24, then 56.
            System.Array.Resize(ref flags, flags.Length * 2 + 8);
        }
        int mask = 1 << (Count % 8);
        // The flag goes to bit Count % 8 of byte Count / 8, so flag number 11 (Count 10) is bit 2
        // of byte 1. The bit is cleared explicitly because Clear keeps the old bytes.
        flags[Count / 8] = (byte)(flag ? flags[Count / 8] | mask : flags[Count / 8] & ~mask);
        Count++;
    }

    public void ResetReader()
    {
        readIndex = 0;
    }

    public bool ReadNextFlag()
    {
        bool flag = (flags[readIndex / 8] & (1 << (readIndex % 8))) != 0;
        readIndex++;
        return flag;
    }

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(Count);
        // Only the bytes in use are sent: 10 flags need (10 + 7) / 8 = 2 bytes.
        writer.Put(flags, 0, (Count + 7) / 8);
    }

    public void Deserialize(NetDataReader reader)
    {
        Count = reader.GetInt();
        // Each flag needs one bit of the remaining data, so a negative count or one above
        // AvailableBytes * 8 is rejected before allocating.
        if (Count < 0 || Count > reader.AvailableBytes * 8)
        {
            throw new System.InvalidOperationException("Flag count out of range.");
        }
        flags = new byte[(Count + 7) / 8];
        reader.GetBytes(flags, flags.Length);
        readIndex = 0;
    }
}
