using LiteNetLib.Utils;

// A player's round end; the server stamps the sender's index on it.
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
