/*
 * Join dialog: StartJoin shows it for a listed server, or for manual entry when the server is
 * null. Join hides it and connects through OnlineMenu using the server's relay key or the typed
 * address, plus the password.
 */
using UnityEngine;

public class ServerDetails : MonoBehaviour
{
    public ServerEntry server;

    public string address = "";

    public string password = "";

    public void StartJoin(ServerEntry server = null)
    {
        this.server = server;
        gameObject.SetActive(true);
    }

    public void Join()
    {
        gameObject.SetActive(false);
        FindObjectOfType<OnlineMenu>().Connect(new ConnectRequest { RelayCode = server != null ? server.relayKey : address, Password = password });
    }
}
