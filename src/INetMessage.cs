/*
 * Contract for network messages: a LiteNetLib-serializable body tagged with an event code naming
 * its kind.
 */
using LiteNetLib.Utils;

public interface INetMessage : INetSerializable
{
    EventCode Code { get; }
}
