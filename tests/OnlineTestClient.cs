/*
 * A scripted peer for the loopback tests. It joins a GameServer with the same connect payload the
 * game uses and then plays the song-list sync from the sender's side. Join and JoinAsSpectator
 * write the name, password and spectator flag into the connect data, followed by either profile
 * bytes or a name, and then connect. After JoinAccepted it announces its song count. On SongList
 * it sends its hashes in chunks of up to 50, and each SongAvailability packet is unpacked into
 * availability, which is cleared again whenever a profile arrives. One placeholder module per
 * state lets it follow state commands, and CurrentState maps the active module back to its state.
 * Tick has to be called, directly or through RunUntil, for any handler to run.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;

// A client that joins the way OnlineLobby does (the connect payload, its handlers, a module per state) and syncs its
// songs the way SongSyncSender does, recording what it gets.
public class OnlineTestClient : IChannel
{
    /// <summary>
    /// Holds the codes of the handled ClientId, JoinAccepted and ClientStarted events, in arrival
    /// order.
    /// </summary>
    public readonly List<EventCode> received = new List<EventCode>();

    /// <summary>
    /// Holds one flag per offered song, in the order of songs, telling whether the server marked it
    /// available.
    /// </summary>
    public readonly List<bool> availability = new List<bool>();

    public readonly List<ProfileMessage> profiles = new List<ProfileMessage>();

    // Every state and command the server sent.
    public readonly List<GameCommand> commands = new List<GameCommand>();

    /// <summary>
    /// Must be set before Join, because its length is announced on JoinAccepted.
    /// </summary>
    public SongHash[] songs = new SongHash[0];

    public int clientId;

    public ConnectionOptions options;

    /// <summary>
    /// Stays null unless the connection is rejected.
    /// </summary>
    public RejectReason? rejectReason;

    /// <summary>
    /// Filled only by a ServerInfo reply to QueryServer.
    /// </summary>
    public ServerEntry entry;

    /// <summary>
    /// Reused for every availability packet. Its read position is rewound before the flags are read
    /// out.
    /// </summary>
    private readonly SongBrowseState browseState = new SongBrowseState();

    public OnlineTestClient()
    {
        // NetClient is initialized before Load, which sets up the handlers and modules.
        NetClient.Initialize();
        Load();
    }

    /// <summary>
    /// The active module is compared by reference with each registered module. The result is null
    /// when none matches, for example before the first state arrives.
    /// </summary>
    public GameCommand? CurrentState
    {
        get
        {
            foreach (KeyValuePair<GameCommand, GameplayModule> module in modules)
            {
                if (module.Value == GetCurrentModule())
                {
                    return module.Key;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The password payload comes first, then the profile bytes prefixed by their length. A version
    /// argument different from NetClient.ProtocolVersion makes the connection attempt use another
    /// protocol version.
    /// </summary>
    public void Join(int port, string password = "", PlayerProfile profile = null, byte version = NetClient.ProtocolVersion)
    {
        WritePayload(password, false);
        profileMessage.SetProfile(profile ?? new PlayerProfile());
        GetConnectData().PutBytesWithLength(profileMessage.profileData);
        Connect(port, version);
    }

    /// <summary>
    /// A spectator sends a name string where a player sends profile bytes.
    /// </summary>
    public void JoinAsSpectator(int port, string name, string password = "")
    {
        WritePayload(password, true);
        GetConnectData().Put(name);
        Connect(port, NetClient.ProtocolVersion);
    }

    // Each message of this type that comes from now on.
    public List<T> Keep<T>() where T : INetMessage, new()
    {
        List<T> kept = new List<T>();
        EventManager.Register(new T().Code, () => kept.Add(GetClientContext().Read(new T())));
        return kept;
    }

    public void SendState(GameCommand command)
    {
        // The shared stateMessage is reused, so each call overwrites the previous state.
        stateMessage.state = command;
        Send(stateMessage, DeliveryMode.ReliableOrdered, 0);
    }

    /// <summary>
    /// The query is unconnected. The answer arrives in OnUnconnectedMessage and fills entry.
    /// </summary>
    public void QueryServer(int port)
    {
        NetDataWriter query = new NetDataWriter();
        query.Put((byte)EventCode.ServerQuery);
        new ServerQuery { clientId = "tester" }.Serialize(query);
        NetClient.SendUnconnected(query, new IPEndPoint(IPAddress.Loopback, port));
    }

    // Polls the server and the clients until done, for 5 s at most.
    public static bool RunUntil(GameServer server, Func<bool> done, params OnlineTestClient[] clients)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.ElapsedMilliseconds < 5000)
        {
            server.Poll();
            foreach (OnlineTestClient client in clients)
            {
                client.Tick();
            }
            Thread.Sleep(2);
        }
        return done();
    }

    protected override void RegisterHandlers()
    {
        EventManager.Register(EventCode.ClientId, OnClientId);
        EventManager.Register(EventCode.JoinAccepted, OnJoinAccepted);
        EventManager.Register(EventCode.ClientStarted, OnClientStarted);
        EventManager.Register(EventCode.Profile, OnProfile);
        EventManager.Register(EventCode.SongList, SendSongChunks);
        EventManager.Register(EventCode.SongAvailability, OnAvailability);
    }

    protected override void RegisterModules()
    {
        // Every state the server can send needs a module here, or TryEnterState has nothing to
        // enter.
        foreach (GameCommand state in new[] { GameCommand.OnlineMenu, GameCommand.Setlist, GameCommand.PlayerSelection, GameCommand.Gameplay, GameCommand.Results })
        {
            modules.Add(state, new StateModule(GetClientContext()));
        }
    }

    /// <summary>
    /// The state carried by the ClientStarted packet is recorded and entered.
    /// </summary>
    protected override void OnClientStarted()
    {
        base.OnClientStarted();
        received.Add(EventCode.ClientStarted);
        commands.Add(stateMessage.state);
        TryEnterState(stateMessage.state);
    }

    public override void OnDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        if (disconnectInfo.Reason == DisconnectReason.ConnectionRejected)
        {
            // For a rejected connection, the first byte of the extra data is read as the
            // RejectReason. Disconnects for any other reason are ignored.
            rejectReason = (RejectReason)((NetDataReader)disconnectInfo.AdditionalData).GetByte();
        }
    }

    public override void OnUnconnectedMessage(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
        // Unconnected messages other than ServerInfo are ignored.
        if (reader.GetByte() == (byte)EventCode.ServerInfo)
        {
            entry = new ServerEntry();
            entry.Deserialize(reader);
        }
    }

    private void WritePayload(string password, bool spectator)
    {
        // The connect data is reset first, so a second join does not append to the first payload.
        GetConnectData().Reset();
        GetConnectData().Put("tester");
        GetConnectData().Put(password);
        GetConnectData().Put(spectator);
    }

    private void Connect(int port, byte version)
    {
        // The protocol version must be set before Connect uses it.
        NetClient.protocolVersion = version;
        NetClient.Connect("127.0.0.1", port, GetConnectData());
    }

    private void OnClientId()
    {
        received.Add(EventCode.ClientId);
        clientId = GetClientContext().Read(clientIdMessage).ClientId;
    }

    private void OnJoinAccepted()
    {
        received.Add(EventCode.JoinAccepted);
        options = GetClientContext().Read(new ConnectionOptions());
        // The song count is announced right after the join is accepted. The server's SongList
        // answer then triggers SendSongChunks.
        Send(new SongStartInfo { SongCount = songs.Length }, DeliveryMode.ReliableOrdered, 0);
    }

    // A new player's profile makes the availability start over, as SongSyncSender.ResetSongList does.
    private void OnProfile()
    {
        profiles.Add(GetClientContext().Read(new ProfileMessage()));
        availability.Clear();
    }

    private void SendSongChunks()
    {
        // For example, 120 songs go out as chunks of 50, 50 and 20 on channel 1. Count is a byte,
        // which Min keeps at 50 or less.
        for (int sent = 0; sent < songs.Length; sent += 50)
        {
            SongChunk chunk = new SongChunk { Count = (byte)Math.Min(50, songs.Length - sent) };
            chunk.Checksums = new ArraySegment<SongHash>(songs, sent, chunk.Count).ToArray();
            Send(chunk, DeliveryMode.ReliableOrdered, 1);
        }
    }

    private void OnAvailability()
    {
        GetClientContext().Read(browseState);
        browseState.ResetReader();
        // Exactly Count flags are read, because the state may hold a different number of flags
        // than this client offered.
        for (int i = 0; i < browseState.Count; i++)
        {
            availability.Add(browseState.ReadNextFlag());
        }
    }

    /// <summary>
    /// A module with no behaviour of its own. It only gives the base class a context, so that state
    /// changes can be tracked.
    /// </summary>
    private class StateModule : GameplayModule
    {
        private readonly ClientContext context;

        public StateModule(ClientContext context)
        {
            this.context = context;
        }

        protected override ClientContext Context => context;
    }
}
