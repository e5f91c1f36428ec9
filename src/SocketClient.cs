/*
 * Sends a handshake as an unconnected datagram and keeps the token and session id that come back,
 * so a later Connect can reuse them. Connect fills empty handshake fields from local storage, then
 * writes the event code byte followed by the handshake body. OnUnconnectedMessage accepts only a
 * reply whose first byte is the handshake code, then writes both fields back to storage.
 */
using System.Net;
using LiteNetLib;
using LiteNetLib.Utils;

public class SocketClient : IChannel
{
    private readonly HandshakePacket handshake;

    private readonly ConnectRequest request;

    private readonly LocalStorage storage;

    private readonly NetDataWriter writer = new NetDataWriter();

    public SocketClient(HandshakePacket handshake, ConnectRequest request, LocalStorage storage)
    {
        this.handshake = handshake;
        this.request = request;
        this.storage = storage;
    }

    public bool Connect()
    {
        if (!NetClient.Initialize())
        {
            return false;
        }
        if (string.IsNullOrEmpty(handshake.Token))
        {
            handshake.Token = storage.Get("token");
        }
        if (string.IsNullOrEmpty(handshake.SessionId))
        {
            handshake.SessionId = storage.Get("session");
        }
        writer.Reset();
        writer.Put((byte)handshake.Code);
        handshake.Serialize(writer);
        // Uses the request's endpoint when one is set; otherwise it builds one from the request's
        // address and port.
        return NetClient.SendUnconnected(writer, request.EndPoint ?? NetUtils.MakeEndPoint(request.GetAddress(), request.GetPort()));
    }

    public override void OnUnconnectedMessage(IPEndPoint endPoint, NetPacketReader reader, UnconnectedMessageType messageType)
    {
        // An empty datagram or one with another event code is ignored and storage is left
        // unchanged.
        if (reader.AvailableBytes == 0 || reader.GetByte() != (byte)EventCode.Handshake)
        {
            return;
        }
        handshake.Deserialize(reader);
        storage.Set("token", handshake.Token);
        storage.Set("session", handshake.SessionId);
    }
}
