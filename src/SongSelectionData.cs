using LiteNetLib.Utils;

// A player's pick for the setlist: the song's index in its checksum order, and the song speed.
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
