/*
 * Network message that carries one client id, written and read as a single int.
 */
using LiteNetLib.Utils;

public class ClientIdMessage : INetMessage
{
    public int ClientId;

    public EventCode Code => EventCode.ClientId;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(ClientId);
    }

    public void Deserialize(NetDataReader reader)
    {
        ClientId = reader.GetInt();
    }
}
