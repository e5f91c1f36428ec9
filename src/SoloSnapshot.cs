using LiteNetLib.Utils;

public class SoloSnapshot : INetMessage
{
    public byte PlayerIndex;

    public byte State;

    public bool Flag;

    public int ValueA;

    public int ValueB;

    public float Time;

    public int initialTransformY => State;

    public bool soloActive => Flag;

    public int soloPoints => ValueA;

    public int soloSize => ValueB;

    public float soloPosY => Time;

    public EventCode Code => EventCode.SoloSnapshot;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerIndex);
        writer.Put(State);
        writer.Put(Flag);
        writer.Put(ValueA);
        writer.Put(ValueB);
        writer.Put(Time);
    }

    public void Deserialize(NetDataReader reader)
    {
        PlayerIndex = reader.GetByte();
        State = reader.GetByte();
        Flag = reader.GetBool();
        ValueA = reader.GetInt();
        ValueB = reader.GetInt();
        Time = reader.GetFloat();
    }
}
