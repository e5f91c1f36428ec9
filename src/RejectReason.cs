/// <summary>
/// Reasons for rejecting a connection, each sent as one byte.
/// </summary>
public enum RejectReason : byte
{
    ServerFull,
    LobbyFull,
    NoPlayersToSpectate,
    WrongVersion,
    NotJoinable,
    WrongPassword
}
