/*
 * Holds the body of the most recent packet and deserializes it on request; each Read restarts from
 * the body's first byte.
 */
using LiteNetLib.Utils;

public class ClientContext
{
    private readonly NetDataReader reader = new NetDataReader();

    private byte[] payload = new byte[0];

    internal void SetPacket(byte[] data)
    {
        payload = data;
    }

    public T Read<T>(T message) where T : INetMessage
    {
        reader.SetSource(payload);
        message.Deserialize(reader);
        return message;
    }
}
