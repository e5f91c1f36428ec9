/*
 * Carries one player's solo state as a fixed sequence: two bytes, a bool, two ints and a float.
 * Deserialize must read the fields in exactly the order Serialize writes them, so a change to one
 * needs the same change to the other.
 */
using LiteNetLib.Utils;

public class SoloSnapshot : INetMessage
{
    public byte PlayerIndex;

    public byte percent;

    public bool soloActive;

    public int soloPoints;

    public int soloSize;

    public float soloEndTime;

    public EventCode Code => EventCode.SoloSnapshot;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerIndex);
        writer.Put(percent);
        writer.Put(soloActive);
        writer.Put(soloPoints);
        writer.Put(soloSize);
        writer.Put(soloEndTime);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerIndex = reader.GetByte();
        percent = reader.GetByte();
        soloActive = reader.GetBool();
        soloPoints = reader.GetInt();
        soloSize = reader.GetInt();
        soloEndTime = reader.GetFloat();
    }
}
