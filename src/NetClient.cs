/*
 * Wraps a LiteNetLib NetManager for one outgoing connection and for unconnected queries. Connect
 * prefixes the caller's connect data with a protocol version byte, and Send targets only the first
 * peer. Events reach the listener passed to the constructor only when Poll is called.
 */
using System.Net;
using LiteNetLib;
using LiteNetLib.Utils;

public class NetClient
{
    public const byte ProtocolVersion = 4;

    /// <summary>
    /// Per-instance copy of ProtocolVersion; WithVersion writes this value, so a client can
    /// announce a different version.
    /// </summary>
    public byte protocolVersion = ProtocolVersion;

    private readonly NetManager manager;

    private readonly NetDataWriter connectWriter = new NetDataWriter();

    public NetClient(INetEventListener listener)
    {
        manager = new NetManager(listener)
        {
            ChannelsCount = 2,
            AutoRecycle = true,
            UnconnectedMessagesEnabled = true
        };
    }

    public int UpdateInterval
    {
        get => manager.UpdateTime;
        set => manager.UpdateTime = value;
    }

    public bool IsRunning => manager.IsRunning;

    public bool Initialize()
    {
        // Starts the manager only when it is not already running, so repeated calls return true
        // without restarting.
        return manager.IsRunning || manager.Start();
    }

    public NetPeer Connect(IPEndPoint endPoint, NetDataWriter connectData)
    {
        return manager.Connect(endPoint, WithVersion(connectData));
    }

    public NetPeer Connect(string address, int port, NetDataWriter connectData)
    {
        return manager.Connect(address, port, WithVersion(connectData));
    }

    public bool Send(NetDataWriter writer, byte channel, DeliveryMode mode)
    {
        NetPeer peer = manager.FirstPeer;
        // Sends nothing and returns false unless a first peer exists and is fully connected.
        if (peer == null || peer.ConnectionState != LiteNetLib.ConnectionState.Connected)
        {
            return false;
        }
        // The cast maps DeliveryMode to LiteNetLib's DeliveryMethod by numeric value, so the two
        // enums must line up.
        peer.Send(writer, channel, (DeliveryMethod)mode);
        return true;
    }

    public bool SendUnconnected(NetDataWriter writer, IPEndPoint endPoint)
    {
        return manager.SendUnconnectedMessage(writer, endPoint);
    }

    public void Poll()
    {
        manager.PollEvents();
    }

    public void Stop()
    {
        manager.Stop();
    }

    /// <summary>
    /// Reuses one writer, so the next Connect overwrites the data returned here; the layout is the
    /// version byte, then the caller's bytes.
    /// </summary>
    private NetDataWriter WithVersion(NetDataWriter connectData)
    {
        connectWriter.Reset();
        connectWriter.Put(protocolVersion);
        connectWriter.Put(connectData.Data, 0, connectData.Length);
        return connectWriter;
    }
}
