/*
 * Plain holder for connection parameters; its accessor methods return the fields unchanged.
 */
using System.Net;

public class ConnectRequest
{
    public bool IsLocal;

    public string Host = "";

    public ushort Port;

    public string RelayCode;

    public string Password = "";

    public bool Spectator;

    public string Token = "";

    public string SessionId = "";

    /// <summary>
    /// Yields an endpoint only when RelayCode parses as an IP endpoint with a nonzero port. A bare
    /// address parses with port 0 and so gives null, as do a null or malformed RelayCode.
    /// </summary>
    public IPEndPoint EndPoint => RelayCode != null && IPEndPoint.TryParse(RelayCode, out IPEndPoint endPoint) && endPoint.Port != 0 ? endPoint : null;

    public string GetAddress()
    {
        return Host;
    }

    public void SetAddress(string address)
    {
        Host = address;
    }

    public int GetPort()
    {
        return Port;
    }

    public string GetPassword()
    {
        return Password;
    }

    public bool IsSpectator()
    {
        return Spectator;
    }

    public string GetToken()
    {
        return Token;
    }

    public string GetSessionId()
    {
        return SessionId;
    }
}
