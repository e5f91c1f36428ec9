/*
 * Network message carrying the game mode as a single byte, cast back to GameMode on read.
 */
using LiteNetLib.Utils;
using StrikeCore;

public class GameModeMessage : INetMessage
{
    public GameMode gameMode;

    public EventCode Code => EventCode.GameMode;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put((byte)gameMode);
    }

    public void Deserialize(NetDataReader reader)
    {
        gameMode = (GameMode)reader.GetByte();
    }
}
