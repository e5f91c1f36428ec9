using LiteNetLib.Utils;

// The server-list query a client sends, unconnected, to each address it knows.
public class ServerQuery : INetMessage
{
    public string clientId = "";

    public EventCode Code => EventCode.ServerQuery;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(clientId);
    }

    public void Deserialize(NetDataReader reader)
    {
        clientId = reader.GetString();
    }
}
