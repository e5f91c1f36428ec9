using LiteNetLib.Utils;

public class PlayerSelectedMessage : INetMessage
{
    public byte PlayerSlot;

    public byte status;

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
