/*
 * Network message marking the round end for one player; the body is a single player index byte.
 */
using LiteNetLib.Utils;

public class RoundEndPacket : INetMessage
{
    public byte PlayerIndex;

    public EventCode Code => EventCode.RoundEnd;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerIndex);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerIndex = reader.GetByte();
    }
}
