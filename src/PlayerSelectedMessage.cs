/*
 * Network message for a slot's selection; the body is two bytes, slot then selection.
 */
using LiteNetLib.Utils;

public class PlayerSelectedMessage : INetMessage
{
    public byte PlayerSlot;

    public byte Selection;

    public EventCode Code => EventCode.PlayerSelected;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerSlot);
        writer.Put(Selection);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerSlot = reader.GetByte();
        Selection = reader.GetByte();
    }
}
