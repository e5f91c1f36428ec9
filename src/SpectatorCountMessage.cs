/*
 * Sends the spectator count as a single int.
 */
using LiteNetLib.Utils;

public class SpectatorCountMessage : INetMessage
{
    public int count;

    public EventCode Code => EventCode.SpectatorCount;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(count);
    }

    public void Deserialize(NetDataReader reader)
    {
        count = reader.GetInt();
    }
}
