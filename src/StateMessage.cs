/*
 * Sends a GameCommand as one byte under the ClientStarted event code.
 */
using LiteNetLib.Utils;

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
