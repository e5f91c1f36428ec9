/*
 * Announces a song start as a 16-byte hash followed by an int count, read back in the same order.
 */
using LiteNetLib.Utils;

public class SongStartInfo : INetMessage
{
    public SongHash Hash;

    public int SongCount;

    public EventCode Code => EventCode.SongStart;

    public void Serialize(NetDataWriter writer)
    {
        writer.PutSongHash(Hash);
        writer.Put(SongCount);
    }

    public void Deserialize(NetDataReader reader)
    {
        Hash = reader.GetSongHash();
        SongCount = reader.GetInt();
    }
}
