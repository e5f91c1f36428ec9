/*
 * Network message for a song selection that carries a song index and an encore setting, written
 * and read in the same order.
 */
using LiteNetLib.Utils;

public class SongSelectionData : INetMessage
{
    public int SongIndex;

    public ushort EncoreSetting;

    public EventCode Code => EventCode.SongSelection;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(SongIndex);
        writer.Put(EncoreSetting);
    }

    public void Deserialize(NetDataReader reader)
    {
        SongIndex = reader.GetInt();
        EncoreSetting = reader.GetUShort();
    }
}
