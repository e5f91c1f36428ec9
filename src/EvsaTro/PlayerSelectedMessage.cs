using LiteNetLib.Utils;

// A player's selection status; the server stamps the sender's slot on it.
public class PlayerSelectedMessage : INetMessage
{
    public byte PlayerSlot;

    public byte status;

    // The receivers' name for status.
    public byte Selection
    {
        get => status;
        set => status = value;
    }

    public EventCode Code => EventCode.PlayerSelected;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerSlot);
        writer.Put(status);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerSlot = reader.GetByte();
        status = reader.GetByte();
    }
}
