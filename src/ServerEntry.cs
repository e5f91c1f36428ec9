/*
 * Server-info reply describing one server: name, join and password flags, player and spectator
 * counts and limits, game mode and relay key.
 */
using LiteNetLib.Utils;
using StrikeCore;

public class ServerEntry : INetMessage
{
    public string serverDisplayName = "";

    public bool joinable;

    public bool passwordProtected;

    public int playerCount;

    public int maxPlayers;

    public int spectatorCount;

    public int maxSpectators;

    public GameMode gameMode;

    public string relayKey = "";

    public EventCode Code => EventCode.ServerInfo;

    /// <summary>
    /// The field order here must match Deserialize exactly.
    /// </summary>
    public void Serialize(NetDataWriter writer)
    {
        writer.Put(serverDisplayName);
        writer.Put(joinable);
        writer.Put(passwordProtected);
        // Counts and game mode go out as single bytes and wrap above 255, e.g. 300 arrives as 44.
        writer.Put((byte)playerCount);
        writer.Put((byte)maxPlayers);
        writer.Put((byte)spectatorCount);
        writer.Put((byte)maxSpectators);
        writer.Put((byte)gameMode);
        writer.Put(relayKey);
    }

    public void Deserialize(NetDataReader reader)
    {
        serverDisplayName = reader.GetString();
        joinable = reader.GetBool();
        passwordProtected = reader.GetBool();
        playerCount = reader.GetByte();
        maxPlayers = reader.GetByte();
        spectatorCount = reader.GetByte();
        maxSpectators = reader.GetByte();
        gameMode = (GameMode)reader.GetByte();
        relayKey = reader.GetString();
    }
}
