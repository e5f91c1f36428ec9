using LiteNetLib.Utils;
using StrikeCore;

// What the server tells a client it accepted: its player index (-1 for a spectator), the host's, the mode and tick rate.
public class ConnectionOptions : INetMessage
{
    public int playerIndex;

    public int hostIndex;

    public GameMode gameMode;

    // Ticks a second.
    public ushort tickRate;

    // CHNetManager's name for tickRate.
    public ushort TickRate
    {
        get => tickRate;
        set => tickRate = value;
    }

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
