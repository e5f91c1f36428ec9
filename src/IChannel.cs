/*
 * Abstract client channel that owns a NetClient, implements LiteNetLib's INetEventListener and
 * routes packets by event code. Every packet is one EventCode byte followed by the message body.
 * Send writes that frame, and OnNetworkReceive strips the code, stores the body in the shared
 * ClientContext and runs channel handlers before the current module's. Subclasses supply handlers
 * and modules, call Load once to wire them, switch modules through TryEnterState and must call
 * Tick regularly so the client gets polled.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

public abstract class IChannel : INetEventListener
{
    protected Dictionary<GameCommand, GameplayModule> modules = new Dictionary<GameCommand, GameplayModule>();

    /// <summary>
    /// Each message object is reused for every packet of its type, so reading one overwrites the
    /// values left by the previous packet.
    /// </summary>
    protected StateMessage stateMessage = new StateMessage();

    protected GameModeMessage gameModeMessage = new GameModeMessage();

    protected ProfileMessage profileMessage = new ProfileMessage();

    protected ConnectionOptions connectionOptions = new ConnectionOptions();

    protected PeerDisconnectedMessage peerDisconnectedMessage = new PeerDisconnectedMessage();

    protected ClientIdMessage clientIdMessage = new ClientIdMessage();

    protected ChatMessage chatMessage = new ChatMessage();

    protected ChartSettingsMessage chartSettingsMessage = new ChartSettingsMessage();

    protected ScoresMessage scoresMessage = new ScoresMessage();

    protected PlayerStatusMessage playerStatusMessage = new PlayerStatusMessage();

    protected HostChangedMessage hostChangedMessage = new HostChangedMessage();

    /// <summary>
    /// Holds only the latest packet's body; each receive replaces it.
    /// </summary>
    private readonly ClientContext context = new ClientContext();

    private readonly NetDataWriter connectData = new NetDataWriter();

    /// <summary>
    /// Shared by every Send; Reset clears the previous message before the next one is written.
    /// </summary>
    private readonly NetDataWriter sendWriter = new NetDataWriter();

    private GameplayModule currentModule;

    protected IChannel()
    {
        NetClient = new NetClient(this);
    }

    protected NetClient NetClient { get; }

    protected EventManager EventManager { get; } = new EventManager();

    public ClientContext GetClientContext()
    {
        return context;
    }

    public GameplayModule GetCurrentModule()
    {
        return currentModule;
    }

    public GameplayModule GetState(GameCommand state)
    {
        return modules.TryGetValue(state, out GameplayModule module) ? module : null;
    }

    protected NetDataWriter GetConnectData()
    {
        return connectData;
    }

    /// <summary>
    /// A ChatMessage goes out as the Chat code byte, then an int player index, then the text
    /// string. The receiver reads the code byte off before any handler sees the rest.
    /// </summary>
    public void Send<T>(T message, DeliveryMode mode, byte channel) where T : INetMessage
    {
        sendWriter.Reset();
        sendWriter.Put((byte)message.Code);
        message.Serialize(sendWriter);
        NetClient.Send(sendWriter, channel, mode);
    }

    public bool IsOpen()
    {
        return NetClient.IsRunning;
    }

    public void Close()
    {
        NetClient.Stop();
        // Clearing the module stops Tick from driving it after shutdown.
        currentModule = null;
    }

    public void Tick()
    {
        NetClient.Poll();
        if (currentModule != null)
        {
            currentModule.Tick();
        }
    }

    /// <summary>
    /// Order matters: channel handlers first, then modules, then each module's own handlers.
    /// EventManager.Invoke simply drops a code that has no handler yet.
    /// </summary>
    protected void Load()
    {
        RegisterHandlers();
        RegisterModules();
        foreach (GameplayModule module in modules.Values)
        {
            module.Attach();
        }
    }

    /// <summary>
    /// A registered state becomes current and is then reset, loaded and entered in that order, even
    /// if it was already current. Otherwise the command goes to the current module, which tries
    /// HandleCommand before HandleButton. A false result means no module took the command.
    /// </summary>
    protected bool TryEnterState(GameCommand state)
    {
        if (modules.TryGetValue(state, out GameplayModule module))
        {
            currentModule = module;
            module.ResetState();
            module.Load();
            module.Enter();
            return true;
        }
        return currentModule != null && (currentModule.HandleCommand(state) || currentModule.HandleButton(state));
    }

    protected virtual void OnClientStarted()
    {
        // Deserializes into stateMessage whatever body the last received packet left in the
        // context.
        GetClientContext().Read(stateMessage);
    }

    protected virtual void RegisterHandlers()
    {
    }

    protected virtual void RegisterModules()
    {
    }

    public virtual void ShowChatMessage(string message, string color)
    {
        Debug.Log(message);
    }

    public virtual void ShowSystemMessage(string message)
    {
        Debug.Log(message);
    }

    public virtual void HandleConnectionRequest(PeerRequest request)
    {
        // Rejects every incoming connection unless a subclass overrides this method.
        request.Reject();
    }

    public virtual void OnConnectSuccess(NetPeer peer)
    {
    }

    public virtual void OnDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
    }

    public virtual void OnUnconnectedMessage(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
    }

    void INetEventListener.OnConnectionRequest(ConnectionRequest request)
    {
        HandleConnectionRequest(new PeerRequest(request));
    }

    void INetEventListener.OnPeerConnected(NetPeer peer)
    {
        OnConnectSuccess(peer);
    }

    void INetEventListener.OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        OnDisconnected(peer, disconnectInfo);
    }

    void INetEventListener.OnNetworkReceiveUnconnected(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
        OnUnconnectedMessage(endPoint, reader, messageType);
    }

    void INetEventListener.OnNetworkReceive(NetPeer peer, NetPacketReader reader, byte channel, DeliveryMethod deliveryMethod)
    {
        // Empty packets carry no code and are ignored.
        if (reader.AvailableBytes == 0)
        {
            return;
        }
        EventCode code = (EventCode)reader.GetByte();
        // Channel and module handlers read the same stored body, because ClientContext restarts
        // from its first byte on each Read.
        context.SetPacket(reader.GetRemainingBytes());
        EventManager.Invoke(code);
        if (currentModule != null)
        {
            currentModule.Dispatch(code);
        }
    }

    void INetEventListener.OnNetworkError(IPEndPoint endPoint, SocketError socketError)
    {
        Debug.LogError("Network error " + socketError + " with " + endPoint);
    }

    void INetEventListener.OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }
}
