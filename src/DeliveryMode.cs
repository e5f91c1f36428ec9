/// <summary>
/// Byte-sized delivery options with fixed numbers; IChannel.Send passes one of them to
/// NetClient.Send.
/// </summary>
public enum DeliveryMode : byte
{
    ReliableUnordered = 0,
    Sequenced = 1,
    ReliableOrdered = 2,
    ReliableSequenced = 3,
    Unreliable = 4
}
