/*
 * Network message announcing the new host as one int index, read back the same way.
 */
using LiteNetLib.Utils;

public class HostChangedMessage : INetMessage
{
    public int hostIndex;

    public EventCode Code => EventCode.HostChanged;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(hostIndex);
    }

    public void Deserialize(NetDataReader reader)
    {
        hostIndex = reader.GetInt();
    }
}
