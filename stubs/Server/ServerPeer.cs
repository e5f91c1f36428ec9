// Stand-in for the game server's record of one connected client: its slot, profile, load and end state and song list.
using System.Collections.Generic;
using LiteNetLib;

public class ServerPeer
{
    public NetPeer peer;

    public int clientId;

    // -1 for a spectator.
    public int playerIndex = -1;

    public string name = "";

    public PlayerProfile profile;

    public bool loaded;

    // Its final stats of the song came.
    public bool finished;

    // The song count its SongStartInfo announced; -1 before one came.
    public int songCount = -1;

    public List<SongHash> songs = new List<SongHash>();

    public HashSet<SongHash> songSet = new HashSet<SongHash>();

    public bool IsSpectator => playerIndex < 0;

    public bool HasAllSongs => songCount >= 0 && songs.Count >= songCount;
}
