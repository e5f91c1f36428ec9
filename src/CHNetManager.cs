/*
 * Keeps one persistent network manager that opens a SocketClient from a handshake packet and an
 * OnlineLobby session from a ConnectRequest, then ticks both from Update at an adjustable
 * interval. The client builders differ only in the handshake Mode they set. The session builders
 * each create a lobby and set state to Connecting. The combined methods chain a client builder and
 * then a session builder, and close both on failure. The state field gates ticking: Update does
 * nothing while Disconnected, and the Connected and Reconnecting callbacks reset the interval from
 * the options' tick rate.
 */
using UnityEngine;

public class CHNetManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy removes itself, so this keeps pointing at the first
    /// manager.
    /// </summary>
    public static CHNetManager instance;
    SocketClient client;
    OnlineLobby lobby;
    public const byte ProtocolVersion = 0x4; 
    //Time since last update
    float timeSinceLastTick = 0;
    /// <summary>
    /// Defaults to 30 ticks per second, about 0.033 s, until a callback or setter supplies a tick
    /// rate.
    /// </summary>
    float tickInterval = 1f / 30f;
    /// <summary>
    /// Update reads this to decide whether to tick; session builders set Connecting, callbacks set
    /// Connected or Reconnecting, and teardown sets Disconnected.
    /// </summary>
    ConnectionState state = ConnectionState.Disconnected;
    
    /// <summary>
    /// The session is started only if the client connects; if either step fails, Reset closes
    /// whatever was opened, including a client that connected before the session failed.
    /// </summary>
    public bool ConnectAll(ConnectRequest request)
    {
        if (ConnectSubscribe(request) && StartSession(request))
        {
            return true;
        }
        else
        {
            Reset();
            return false;
        }
    }

    // Get boolean if CLIENT is currently connected (CHNet general connection status)
    public bool IsConnected { get{ return state==ConnectionState.Connected; } }

    public void OnReconnecting(ConnectionOptions options) {
        state = ConnectionState.Reconnecting;
        // With tickRate 30 this gives 37/30, about 1.23 s between ticks; a zero tickRate yields an
        // infinite float interval, so Update would stop ticking.
        tickInterval = 37f / options.tickRate;
        DiscordController.Instance.UpdatePresence();
    }

    public bool ConnectTo ( string host, ushort port, bool isLocal) {
        ConnectRequest request = new ConnectRequest();
        request.IsLocal = isLocal;
        request.Host = host;
        request.Port = port;
        // Opens only a session; no socket client is created on this path.
        return ConnectSessionOnly(request);
    }

    public bool ConnectSubscribe ( ConnectRequest request) {
        // An open client is left in place and the call fails; a closed or missing client is
        // replaced.
        if (client != null && client.IsOpen()) {
            return false;
        }
        HandshakePacket handshake = PacketFactory.CreateHandshake();
        handshake.Mode = 4;
        handshake.ClientId = ClientId;
        handshake.Token = request.GetToken();
        handshake.SessionId = request.GetSessionId();
        LocalStorage storage = new LocalStorage(Application.temporaryCachePath);
        client = new SocketClient(handshake, request, storage);
        // Returns the connect result without changing state; only the session builders and
        // callbacks move state.
        return client.Connect();
    }

    public void Disconnect() {
        if (client != null) {
            client.Close();
            client = null;
        }
        if (lobby != null) {
            lobby.Close();
            lobby = null;
        }
        state = ConnectionState.Disconnected;
    }

    /// <summary>
    /// Does the same teardown as Disconnect.
    /// </summary>
    public void Reset() {
        if (client != null) {
            client.Close();
            client = null;
        }
        if (lobby != null) {
            lobby.Close();
            lobby = null;
        }
        state = ConnectionState.Disconnected;
    }

    public void OnConnected(ConnectionOptions options) {
        state = ConnectionState.Connected;
        // For example, tickRate 60 gives about 0.0167 s between ticks.
        tickInterval = 1f / options.tickRate;
        DiscordController.Instance.UpdatePresence();
    }

    public void SetSlowTickRate(ushort tickRate) {
        // With tickRate 30 this gives 438/30, 14.6 s between ticks.
        tickInterval = 438f / tickRate;
    }

    public void SetTickRate(ushort tickRate) {
        tickInterval = 1f / tickRate;
    }

    private void OnApplicationQuit() {
        Disconnect();
    }

    void Update()
    {
        if (state==ConnectionState.Disconnected) {
            return;
        }
        // Frame time accumulates until it reaches the interval. It is then reset to zero rather
        // than reduced, so leftover time is dropped and at most one tick runs per frame.
        timeSinceLastTick += Time.deltaTime;
        if ( timeSinceLastTick>=tickInterval) {
            if (client!=null) {
                client.Tick();
            }
            if (lobby!=null) {
                lobby.Tick();
            }
            timeSinceLastTick = 0;
        }
    }

    /// <summary>
    /// Reads the host flag from OnlineLobby.Instance, not from this manager's lobby field.
    /// </summary>
    public bool IsReady { get{return IsConnected&&OnlineLobby.Instance.IsHost; } }
    
    public bool StartSession ( ConnectRequest request) {
        if (lobby != null && lobby.IsOpen()) {
            return false;
        }
        lobby = new OnlineLobby(request);
        state = ConnectionState.Connecting;
        if (lobby.TryStartLobby()) {
            return true;
        } else {
            // Reset also closes the socket client, so a failed session leaves nothing open.
            Reset();
        }

        return false;
    }

        public bool HasActiveClient {
            get
            {
                return client!=null && client.IsOpen();
            }
        }

        public bool ConnectSessionOnly(ConnectRequest request) {
            if (lobby != null && lobby.IsOpen()) {
                return false;
            }
            lobby = new OnlineLobby(request);
            state = ConnectionState.Connecting;
            if (lobby.TryStartLobby()) {
                return true;
            } else {
                // Unlike StartSession, this tears down through Disconnect, which has the same
                // effect.
                Disconnect();
            }
            return false;
        }
        public bool IsClientIdle() {
            // True exactly when HasActiveClient is false.
            return client == null || !client.IsOpen();
        }

        public bool ConnectHandshake(ConnectRequest request) {
            if (client != null && client.IsOpen()) {
                return false;
            }
            HandshakePacket handshake = PacketFactory.CreateHandshake();
            handshake.Mode = 0;
            handshake.ClientId = ClientId;
            handshake.Token = request.GetToken();
            handshake.SessionId = request.GetSessionId();
            LocalStorage storage = new LocalStorage(Application.temporaryCachePath);
            client = new SocketClient(handshake, request, storage);
            return client.Connect();
        }

        public bool IsDisconnected {
            get {
                return state == ConnectionState.Disconnected;
            }
        }

        public bool ConnectSubscribeAndSession( ConnectRequest request) {
            // Uses OpenSession for the second step; on failure both client and lobby are closed.
            if (ConnectSubscribe(request) && OpenSession(request)) {
                return true;
            }
            Disconnect();
            return false;
        }
        /// <summary>
        /// Read from GlobalVariables on every access, so each handshake gets the current player id.
        /// </summary>
        public string ClientId { get { return GlobalVariables.instance.PlayerId; } }

        public bool IsConnecting {
            get {
                return state == ConnectionState.Connecting;
            }
        }
        public bool ConnectAuthenticated ( ConnectRequest request) {
            // Authenticates the client first; the session is attempted only if that connect
            // succeeds.
            if (ConnectAuthenticate(request) && ConnectSessionOnly(request)) {
                return true;
            }
            Reset();
            return false;
        }

        public bool ConnectAuthenticate(ConnectRequest request) {
            if (client != null && client.IsOpen()) {
                return false;
            }
            HandshakePacket handshake = PacketFactory.CreateHandshake();
            handshake.Mode = 2;
            handshake.ClientId = ClientId;
            handshake.Token = request.GetToken();
            handshake.SessionId = request.GetSessionId();
            LocalStorage storage = new LocalStorage(Application.temporaryCachePath);
            client = new SocketClient(handshake, request, storage);
            return client.Connect();
        }

        public bool OpenSession(ConnectRequest request) {
            if (lobby != null && lobby.IsOpen()) {
                return false;
            }
            lobby = new OnlineLobby(request);
            state = ConnectionState.Connecting;
            if (lobby.TryStartLobby()) {
                return true;
            } else {
                Disconnect();
            }
            return false;
        }

        private void Awake()
    {
        if (instance != null)
        {
            // Destroys only this component, not its GameObject.
            Destroy(this);
        }
        else
        {
            instance = this;
            // Keeps the manager, with its open client and lobby, alive across scene loads.
            DontDestroyOnLoad(gameObject);
        }
    }

    public bool OpenSessionTo(string host, ushort port, bool isLocal) {
        ConnectRequest request = new ConnectRequest();
        request.IsLocal = isLocal;
        request.Host = host;
        request.Port = port;
        // Session only, like ConnectTo; no socket client is opened.
        return OpenSession(request);
    }

    public bool ConnectAllTo(string host, ushort port, bool isLocal) {
        ConnectRequest request = new ConnectRequest();
        request.IsLocal = isLocal;
        request.Host = host;
        request.Port = port;
        // Runs the full client-and-session sequence with teardown on failure.
        return ConnectAll(request);
    }
}
