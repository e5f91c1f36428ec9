// The one byte a server rejects a connection with.
public enum RejectReason : byte
{
    ServerFull,
    LobbyFull,
    NoPlayersToSpectate,
    WrongVersion,
    NotJoinable,
    WrongPassword
}
