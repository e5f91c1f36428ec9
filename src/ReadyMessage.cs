/*
 * Ready signal with an empty body; its event code alone carries the meaning.
 */
using LiteNetLib.Utils;

public class ReadyMessage : INetMessage
{
    public EventCode Code => EventCode.Ready;

    public void Serialize(NetDataWriter writer)
    {
    }

    public void Deserialize(NetDataReader reader)
    {
    }
}
