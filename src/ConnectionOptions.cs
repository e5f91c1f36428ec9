/*
 * Join-accepted reply carrying the player's index, the host's index, the game mode and a tick
 * rate. The fields go out as int, int, byte and ushort and must be read back in that order. The
 * mode survives only if its value fits in a byte.
 */
using LiteNetLib.Utils;
using StrikeCore;

public class ConnectionOptions : INetMessage
{
    public int playerIndex;

    public int hostIndex;

    public GameMode gameMode;

    public ushort tickRate;

    public EventCode Code => EventCode.JoinAccepted;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(playerIndex);
        writer.Put(hostIndex);
        writer.Put((byte)gameMode);
        writer.Put(tickRate);
    }

    public void Deserialize(NetDataReader reader)
    {
        playerIndex = reader.GetInt();
        hostIndex = reader.GetInt();
        gameMode = (GameMode)reader.GetByte();
        tickRate = reader.GetUShort();
    }
}
