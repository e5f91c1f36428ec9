/*
 * Handshake message that sends a mode byte, then the client id, token and session id strings.
 * Deserialize reads them back in that exact order; the strings default to empty.
 */
using LiteNetLib.Utils;

public class HandshakePacket : INetMessage
{
    public byte Mode;

    public string ClientId = "";

    public string Token = "";

    public string SessionId = "";

    public EventCode Code => EventCode.Handshake;

    public void Serialize(NetDataWriter writer)
    {
        writer.Put(Mode);
        writer.Put(ClientId);
        writer.Put(Token);
        writer.Put(SessionId);
    }

    public void Deserialize(NetDataReader reader)
    {
        Mode = reader.GetByte();
        ClientId = reader.GetString();
        Token = reader.GetString();
        SessionId = reader.GetString();
    }
}
