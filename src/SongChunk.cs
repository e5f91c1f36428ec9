/*
 * Sends up to 255 song checksums in one message: a count byte, then that many 16-byte hashes.
 * Serialize writes Count entries, so Checksums must hold at least Count items.
 */
using LiteNetLib.Utils;

public class SongChunk : INetMessage
{
    public byte Count;

    public SongHash[] Checksums = new SongHash[0];

    public EventCode Code => EventCode.SongChunk;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(Count);
        for (int i = 0; i < Count; i++)
        {
            writer.PutSongHash(Checksums[i]);
        }
    }

    public void Deserialize(NetDataReader reader)
    {
        Count = reader.GetByte();
        Checksums = new SongHash[Count];
        for (int i = 0; i < Count; i++)
        {
            Checksums[i] = reader.GetSongHash();
        }
    }
}
