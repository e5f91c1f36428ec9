/// <summary>
/// Four connection states, numbered 0 to 3: Disconnected, Connecting, Connected and Reconnecting.
/// </summary>
public enum ConnectionState
{
    Disconnected,
    Connecting,
    Connected,
    Reconnecting
}
