using LiteNetLib.Utils;

public class SetlistMessage : INetMessage
{
    public bool IsLocked;

    public EventCode Code => EventCode.SetlistUpdated;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(IsLocked);
    }

    public void Deserialize(NetDataReader reader)
    {
        IsLocked = reader.GetBool();
    }
}
