/// <summary>
/// Builds a new default handshake packet on each call.
/// </summary>
public static class PacketFactory
{
    public static HandshakePacket CreateHandshake()
    {
        return new HandshakePacket();
    }
}
