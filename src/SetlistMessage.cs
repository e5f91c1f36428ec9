/*
 * Network message for setlist state that carries locked and ready flags, read back in the same
 * order they are written.
 */
using LiteNetLib.Utils;

public class SetlistMessage : INetMessage
{
    public bool IsLocked;

    public bool IsReady;

    public EventCode Code => EventCode.SetlistUpdated;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(IsLocked);
        writer.Put(IsReady);
    }

    public void Deserialize(NetDataReader reader)
    {
        IsLocked = reader.GetBool();
        IsReady = reader.GetBool();
    }
}
