/*
 * Base player status message holding a player index byte; subclasses extend the body after calling
 * the base methods.
 */
using LiteNetLib.Utils;

public class PlayerStatusMessage : INetMessage
{
    public byte PlayerIndex;

    public EventCode Code => EventCode.PlayerStatus;

    public virtual void Serialize(NetDataWriter writer)
    {
        writer.Put(PlayerIndex);
    }

    public virtual void Deserialize(NetDataReader reader)
    {
        PlayerIndex = reader.GetByte();
    }
}
