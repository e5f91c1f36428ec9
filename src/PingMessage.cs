/*
 * Ping network message with an empty body; only its event code is meaningful.
 */
using LiteNetLib.Utils;

public class PingMessage : INetMessage
{
    public EventCode Code => EventCode.Ping;

    public void Serialize(NetDataWriter writer)
    {
    }

    public void Deserialize(NetDataReader reader)
    {
    }
}
