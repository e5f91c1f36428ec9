// Stand-in for the online game server: the session flow the client code expects, on LiteNetLib, on 127.0.0.1 only.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;
using StrikeCore;

public class GameServer : INetEventListener
{
    public const int MaxPlayers = 4;

    public const int MaxSpectators = 4;

    // A PlayerStatus with this PlayerIndex starts the song.
    public const byte SongStartIndex = 5;

    private const int AvailabilityBatch = 500;

    public string name = "Local server";

    public string password = "";

    public GameMode gameMode;

    public ushort tickRate = 30;

    private readonly NetManager manager;

    private readonly NetDataWriter writer = new NetDataWriter();

    private readonly List<ServerPeer> peers = new List<ServerPeer>();

    private readonly ServerPeer[] players = new ServerPeer[MaxPlayers];

    private readonly List<PlayerIndexMessage> setlist = new List<PlayerIndexMessage>();

    private readonly SetlistMessage setlistLock = new SetlistMessage();

    private ChartSettingsMessage chartSettings;

    private GameCommand state = GameCommand.OnlineMenu;

    private int hostIndex = -1;

    private int nextClientId = 1;

    private bool songStarted;

    // The setlist's song being played.
    private int playing;

    public GameServer()
    {
        manager = new NetManager(this)
        {
            ChannelsCount = 2,
            AutoRecycle = true,
            UnconnectedMessagesEnabled = true,
            IPv6Enabled = false
        };
    }

    public int Port => manager.LocalPort;

    public GameCommand State => state;

    public int PlayerCount => players.Length - Array.FindAll(players, player => player == null).Length;

    public int SpectatorCount => peers.Count - PlayerCount;

    // Port 0 takes a free one.
    public bool Start(int port)
    {
        return manager.Start(IPAddress.Loopback, IPAddress.IPv6Loopback, port);
    }

    public void Poll()
    {
        manager.PollEvents();
    }

    public void Stop()
    {
        manager.Stop();
    }

    void INetEventListener.OnConnectionRequest(ConnectionRequest connectionRequest)
    {
        PeerRequest request = new PeerRequest(connectionRequest);
        ServerPeer joiner = new ServerPeer();
        RejectReason? reason = ReadJoin(request.Data, joiner);
        if (reason.HasValue)
        {
            Console.WriteLine("Rejected " + connectionRequest.RemoteEndPoint + ": " + reason.Value);
            request.Reject(reason.Value);
            return;
        }
        joiner.clientId = nextClientId++;
        if (!joiner.IsSpectator)
        {
            players[joiner.playerIndex] = joiner;
            if (hostIndex < 0)
            {
                hostIndex = joiner.playerIndex;
            }
        }
        joiner.peer = request.Accept();
        joiner.peer.Tag = joiner;
        peers.Add(joiner);
    }

    // The connect payload: protocol version, client id, password, spectator flag, then a name or a profile.
    private RejectReason? ReadJoin(NetDataReader data, ServerPeer joiner)
    {
        try
        {
            if (data.GetByte() != NetClient.ProtocolVersion)
            {
                return RejectReason.WrongVersion;
            }
            data.GetString();
            string givenPassword = data.GetString();
            bool spectator = data.GetBool();
            if (password.Length > 0 && givenPassword != password)
            {
                return RejectReason.WrongPassword;
            }
            if (spectator)
            {
                joiner.name = data.GetString();
                return PlayerCount == 0 ? RejectReason.NoPlayersToSpectate : SpectatorCount >= MaxSpectators ? RejectReason.LobbyFull : null;
            }
            if (state != GameCommand.OnlineMenu)
            {
                return RejectReason.NotJoinable;
            }
            joiner.playerIndex = Array.IndexOf(players, null);
            if (joiner.playerIndex < 0)
            {
                return RejectReason.ServerFull;
            }
            joiner.profile = new PlayerProfile();
            new ProfileMessage { profileData = data.GetBytesWithLength() }.ReadProfile(joiner.profile, true);
            return null;
        }
        catch (Exception)
        {
            // A payload this server cannot read comes from another protocol version.
            return RejectReason.WrongVersion;
        }
    }

    void INetEventListener.OnPeerConnected(NetPeer netPeer)
    {
        if (!(netPeer.Tag is ServerPeer peer))
        {
            return;
        }
        Console.WriteLine("Client " + peer.clientId + (peer.IsSpectator ? " joined as a spectator" : " joined as player " + peer.playerIndex));
        Send(peer, new ClientIdMessage { ClientId = peer.clientId });
        Send(peer, new ConnectionOptions { playerIndex = peer.playerIndex, hostIndex = hostIndex, gameMode = gameMode, tickRate = tickRate });
        Send(peer, new StateMessage { state = state });
        foreach (ServerPeer player in players)
        {
            if (player != null && player != peer)
            {
                Send(peer, ProfileOf(player));
            }
        }
        if (chartSettings != null)
        {
            Send(peer, chartSettings);
        }
        foreach (PlayerIndexMessage song in setlist)
        {
            Send(peer, song);
        }
        if (setlistLock.IsLocked)
        {
            Send(peer, setlistLock);
        }
        if (!peer.IsSpectator)
        {
            SendToOthers(ProfileOf(peer), peer);
        }
        SendToAll(new SpectatorCountMessage { count = SpectatorCount });
    }

    void INetEventListener.OnPeerDisconnected(NetPeer netPeer, DisconnectInfo disconnectInfo)
    {
        if (!(netPeer.Tag is ServerPeer peer) || !peers.Remove(peer))
        {
            return;
        }
        Console.WriteLine("Client " + peer.clientId + " left: " + disconnectInfo.Reason);
        if (peer.IsSpectator)
        {
            SendToAll(new SpectatorCountMessage { count = SpectatorCount });
            return;
        }
        players[peer.playerIndex] = null;
        SendToAll(new PeerDisconnectedMessage { playerIndex = peer.playerIndex });
        if (PlayerCount == 0)
        {
            hostIndex = -1;
            chartSettings = null;
            MoveTo(GameCommand.OnlineMenu);
            return;
        }
        if (hostIndex == peer.playerIndex)
        {
            hostIndex = Array.FindIndex(players, player => player != null);
            SendToAll(new HostChangedMessage { hostIndex = hostIndex });
        }
        SendAvailability(null);
        TryStartSong();
        TryEndSong();
    }

    void INetEventListener.OnNetworkReceive(NetPeer netPeer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
    {
        if (!(netPeer.Tag is ServerPeer peer) || reader.AvailableBytes == 0)
        {
            return;
        }
        EventCode code = (EventCode)reader.GetByte();
        try
        {
            Handle(peer, code, reader, channel, deliveryMethod);
        }
        catch (Exception e)
        {
            Console.Error.WriteLine("Bad " + code + " packet from client " + peer.clientId + ": " + e.Message);
        }
    }

    // The server's entry for a ServerQuery, sent back to the asker alone.
    void INetEventListener.OnNetworkReceiveUnconnected(IPEndPoint remoteEndPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
        if (reader.AvailableBytes == 0 || reader.GetByte() != (byte)EventCode.ServerQuery)
        {
            return;
        }
        Write(new ServerEntry
        {
            serverDisplayName = name,
            joinable = state == GameCommand.OnlineMenu && PlayerCount < MaxPlayers,
            passwordProtected = password.Length > 0,
            playerCount = PlayerCount,
            maxPlayers = MaxPlayers,
            spectatorCount = SpectatorCount,
            maxSpectators = MaxSpectators,
            gameMode = gameMode,
            relayKey = "127.0.0.1:" + Port
        });
        manager.SendUnconnectedMessage(writer, remoteEndPoint);
    }

    void INetEventListener.OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
        Console.Error.WriteLine("Network error " + socketError + " with " + endPoint);
    }

    void INetEventListener.OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }

    private void Handle(ServerPeer peer, EventCode code, NetDataReader reader, byte channel, DeliveryMethod method)
    {
        bool isHost = !peer.IsSpectator && peer.playerIndex == hostIndex;
        switch (code)
        {
            case EventCode.Profile when !peer.IsSpectator:
                ProfileMessage profile = Read(reader, new ProfileMessage());
                profile.playerIndex = peer.playerIndex;
                if (profile.isUpdate)
                {
                    profile.ApplyUpdate(peer.profile);
                }
                else
                {
                    profile.ReadProfile(peer.profile, true);
                }
                SendToOthers(profile, peer);
                break;
            case EventCode.Chat:
                ChatMessage chat = Read(reader, new ChatMessage());
                chat.playerIndex = peer.playerIndex;
                SendToAll(chat);
                break;
            case EventCode.GameMode when isHost:
                GameModeMessage mode = Read(reader, new GameModeMessage());
                gameMode = mode.gameMode;
                SendToAll(mode);
                break;
            case EventCode.ChartSettings when isHost:
                chartSettings = Read(reader, new ChartSettingsMessage());
                SendToOthers(chartSettings, peer);
                break;
            case EventCode.HostChanged when isHost:
                HostChangedMessage host = Read(reader, new HostChangedMessage());
                if (host.hostIndex >= 0 && host.hostIndex < MaxPlayers && players[host.hostIndex] != null)
                {
                    hostIndex = host.hostIndex;
                    SendToAll(host);
                }
                break;
            case EventCode.PlayerSelected when !peer.IsSpectator:
                PlayerSelectedMessage selected = Read(reader, new PlayerSelectedMessage());
                selected.PlayerSlot = (byte)peer.playerIndex;
                SendToOthers(selected, peer);
                break;
            case EventCode.ClientStarted when isHost:
                Command(Read(reader, new StateMessage()).state);
                break;
            case EventCode.Ping when isHost:
                Command(GameCommand.NextSong);
                break;
            case EventCode.Ready when isHost:
                Command(GameCommand.ReturnToMenu);
                break;
            case EventCode.PlayerStatus when !peer.IsSpectator:
                OnPlayerStatus(peer, reader, channel, method);
                break;
            case EventCode.SoloSnapshot when !peer.IsSpectator:
                SoloSnapshot snapshot = Read(reader, new SoloSnapshot());
                snapshot.PlayerIndex = (byte)peer.playerIndex;
                SendToOthers(snapshot, peer, channel, method);
                break;
            case EventCode.RoundEnd when !peer.IsSpectator:
                RoundEndPacket roundEnd = Read(reader, new RoundEndPacket());
                roundEnd.PlayerIndex = (byte)peer.playerIndex;
                SendToOthers(roundEnd, peer, channel, method);
                break;
            case EventCode.PlayerProfile when !peer.IsSpectator:
                PlayerProfile2 stats = Read(reader, new PlayerProfile2());
                stats.PlayerSlot = (byte)peer.playerIndex;
                SendToOthers(stats, peer, channel, method);
                peer.finished = state == GameCommand.Gameplay && songStarted;
                TryEndSong();
                break;
            case EventCode.SongStart:
                OnSongStart(peer, Read(reader, new SongStartInfo()));
                break;
            case EventCode.SongChunk:
                OnSongChunk(peer, Read(reader, new SongChunk()));
                break;
            case EventCode.SongSelection when !peer.IsSpectator:
                OnSongSelected(peer, Read(reader, new SongSelectionData()));
                break;
            case EventCode.SetlistUpdated when isHost:
                SetlistMessage update = Read(reader, new SetlistMessage());
                setlistLock.IsLocked = update.IsLocked;
                SendToOthers(update, peer, channel, method);
                break;
        }
    }

    // In gameplay a status is "loaded" until the song starts, then the player's state; elsewhere it is "ready".
    private void OnPlayerStatus(ServerPeer peer, NetDataReader reader, byte channel, DeliveryMethod method)
    {
        if (state != GameCommand.Gameplay)
        {
            PlayerStatusMessage ready = Read(reader, new PlayerStatusMessage());
            ready.PlayerIndex = (byte)peer.playerIndex;
            SendToOthers(ready, peer);
        }
        else if (!songStarted)
        {
            peer.loaded = true;
            TryStartSong();
        }
        else
        {
            PlayerStatus status = Read(reader, new PlayerStatus());
            status.PlayerIndex = (byte)peer.playerIndex;
            SendToOthers(status, peer, channel, method);
        }
    }

    private void TryStartSong()
    {
        if (state != GameCommand.Gameplay || songStarted || PlayerCount == 0 || Array.Exists(players, player => player != null && !player.loaded))
        {
            return;
        }
        songStarted = true;
        Console.WriteLine("Song started");
        SendToAll(new PlayerStatus { PlayerIndex = SongStartIndex });
    }

    // Once every player's final stats are in, the song ends for everyone and the results follow.
    private void TryEndSong()
    {
        if (state != GameCommand.Gameplay || !songStarted || Array.Exists(players, player => player != null && !player.finished))
        {
            return;
        }
        Console.WriteLine("Song ended");
        SendToAll(new StateMessage { state = GameCommand.EndSong });
        MoveTo(GameCommand.Results);
    }

    // The host's commands: states to enter, and the buttons of the current state, which everyone presses with it.
    private void Command(GameCommand command)
    {
        switch (command)
        {
            case GameCommand.Start when state == GameCommand.Setlist:
                if (setlist.Count > 0)
                {
                    playing = 0;
                    SendToAll(new StateMessage { state = command });
                    MoveTo(GameCommand.PlayerSelection);
                }
                break;
            case GameCommand.Continue when state == GameCommand.PlayerSelection:
            case GameCommand.Start when state == GameCommand.Results:
                SendToAll(new StateMessage { state = command });
                MoveTo(GameCommand.Gameplay);
                break;
            case GameCommand.Continue when state == GameCommand.Results:
                SendToAll(new StateMessage { state = command });
                MoveTo(++playing < setlist.Count ? GameCommand.Gameplay : GameCommand.OnlineMenu);
                break;
            case GameCommand.Quit when state == GameCommand.PlayerSelection || state == GameCommand.Results:
                SendToAll(new StateMessage { state = command });
                MoveTo(GameCommand.OnlineMenu);
                break;
            case GameCommand.OnlineMenu:
            case GameCommand.Setlist:
            case GameCommand.PlayerSelection:
            case GameCommand.Gameplay:
            case GameCommand.Results:
                MoveTo(command);
                break;
            case GameCommand.Host_Forced_Retry:
            case GameCommand.Restart:
                SendToAll(new StateMessage { state = GameCommand.Restart });
                MoveTo(GameCommand.Gameplay);
                break;
            case GameCommand.NextSong:
                playing++;
                SendToAll(new StateMessage { state = command });
                MoveTo(GameCommand.Gameplay);
                break;
            case GameCommand.ReturnToMenu:
                SendToAll(new StateMessage { state = command });
                MoveTo(GameCommand.OnlineMenu);
                break;
            default:
                SendToAll(new StateMessage { state = command });
                break;
        }
    }

    // Every client enters the state; a new setlist starts empty, and each gameplay waits for every player to load.
    private void MoveTo(GameCommand next)
    {
        if (next == GameCommand.OnlineMenu || (next == GameCommand.Setlist && state == GameCommand.OnlineMenu))
        {
            setlist.Clear();
            setlistLock.IsLocked = false;
        }
        if (next == GameCommand.Gameplay)
        {
            songStarted = false;
            peers.ForEach(peer => peer.loaded = peer.finished = false);
        }
        state = next;
        Console.WriteLine("State " + next);
        SendToAll(new StateMessage { state = next });
    }

    private void OnSongStart(ServerPeer peer, SongStartInfo start)
    {
        peer.songCount = Math.Max(0, start.SongCount);
        peer.songs.Clear();
        peer.songSet.Clear();
        writer.Reset();
        writer.Put((byte)EventCode.SongList);
        peer.peer.Send(writer, 0, DeliveryMethod.ReliableOrdered);
        if (peer.HasAllSongs)
        {
            SendAvailability(peer.IsSpectator ? peer : null);
        }
    }

    private void OnSongChunk(ServerPeer peer, SongChunk chunk)
    {
        if (peer.songCount < 0 || peer.HasAllSongs)
        {
            return;
        }
        for (int i = 0; i < chunk.Count && peer.songs.Count < peer.songCount; i++)
        {
            peer.songs.Add(chunk.Checksums[i]);
            peer.songSet.Add(chunk.Checksums[i]);
        }
        if (peer.HasAllSongs)
        {
            SendAvailability(peer.IsSpectator ? peer : null);
        }
    }

    // Once every player's list is in: to each peer whose list is in (or to one), a flag per song of its list, set when
    // every player has the song. A spectator's list changes no one else's flags.
    private void SendAvailability(ServerPeer only)
    {
        if (Array.Exists(players, player => player != null && !player.HasAllSongs))
        {
            return;
        }
        SongBrowseState availability = new SongBrowseState();
        foreach (ServerPeer peer in peers)
        {
            if ((only != null && peer != only) || !peer.HasAllSongs)
            {
                continue;
            }
            for (int i = 0; i < peer.songs.Count; i++)
            {
                availability.AddFlag(IsOnEveryPlayer(peer.songs[i]));
                if (availability.Count == AvailabilityBatch || i == peer.songs.Count - 1)
                {
                    Send(peer, availability);
                    availability.Clear();
                }
            }
        }
    }

    private bool IsOnEveryPlayer(SongHash song)
    {
        return !Array.Exists(players, player => player != null && !player.songSet.Contains(song));
    }

    private void OnSongSelected(ServerPeer peer, SongSelectionData selection)
    {
        if (state != GameCommand.Setlist || setlistLock.IsLocked || selection.SongIndex < 0 || selection.SongIndex >= peer.songs.Count
            || !IsOnEveryPlayer(peer.songs[selection.SongIndex]))
        {
            return;
        }
        PlayerIndexMessage song = new PlayerIndexMessage
        {
            PlayerIndex = (byte)peer.playerIndex,
            Checksum = peer.songs[selection.SongIndex],
            EncoreSetting = selection.EncoreSetting
        };
        setlist.Add(song);
        SendToAll(song);
    }

    private ProfileMessage ProfileOf(ServerPeer player)
    {
        ProfileMessage profile = new ProfileMessage { playerIndex = player.playerIndex };
        profile.SetProfile(player.profile);
        return profile;
    }

    private static T Read<T>(NetDataReader reader, T message) where T : INetMessage
    {
        message.Deserialize(reader);
        return message;
    }

    private void Write(INetMessage message)
    {
        writer.Reset();
        writer.Put((byte)message.Code);
        message.Serialize(writer);
    }

    private void Send(ServerPeer to, INetMessage message)
    {
        Write(message);
        to.peer.Send(writer, 0, DeliveryMethod.ReliableOrdered);
    }

    private void SendToAll(INetMessage message)
    {
        SendToOthers(message, null);
    }

    private void SendToOthers(INetMessage message, ServerPeer sender, byte channel = 0, DeliveryMethod method = DeliveryMethod.ReliableOrdered)
    {
        Write(message);
        foreach (ServerPeer peer in peers)
        {
            if (peer != sender)
            {
                peer.peer.Send(writer, channel, method);
            }
        }
    }
}
