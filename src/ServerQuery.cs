/*
 * Server discovery query carrying a client id string; ServerBrowser sends it after the event code
 * byte.
 */
using LiteNetLib.Utils;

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
