/*
 * Network message announcing a disconnected peer; the body is only the player index as an int.
 */
using LiteNetLib.Utils;

public class PeerDisconnectedMessage : INetMessage
{
    public int playerIndex;

    public EventCode Code => EventCode.PeerDisconnected;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(playerIndex);
    }

    public void Deserialize(NetDataReader reader)
    {
        playerIndex = reader.GetInt();
    }
}
