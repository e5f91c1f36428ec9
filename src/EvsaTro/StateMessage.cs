using LiteNetLib.Utils;

// The server's "enter this state / run this command", and the host's request for one.
public class StateMessage : INetMessage
{
    public GameCommand state;

    public EventCode Code => EventCode.ClientStarted;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put((byte)state);
    }

    public void Deserialize(NetDataReader reader)
    {
        state = (GameCommand)reader.GetByte();
    }
}
