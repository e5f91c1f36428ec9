/*
 * Network message that carries a player index, a song hash and an encore setting under the
 * SongAdded code. Deserialize reads the fields in the same order Serialize writes them, so the two
 * must change together.
 */
using LiteNetLib.Utils;

public class PlayerIndexMessage : INetMessage
{
    public byte PlayerIndex;

    public SongHash Checksum;

    public ushort EncoreSetting;

    public EventCode Code => EventCode.SongAdded;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerIndex);
        writer.PutSongHash(Checksum);
        writer.Put(EncoreSetting);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerIndex = reader.GetByte();
        Checksum = reader.GetSongHash();
        EncoreSetting = reader.GetUShort();
    }
}
