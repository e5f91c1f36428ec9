using LiteNetLib.Utils;

// A message of the online protocol: on the wire, its event code byte and then the fields Serialize writes.
public interface INetMessage : INetSerializable
{
    EventCode Code { get; }
}
