using UnityEngine;

// The panel for joining by hand: the server chosen in the list when it asks for a password, or none when an address
// is to be typed. Join connects with what was typed.
public class ServerDetails : MonoBehaviour
{
    public ServerEntry server;

    // The typed "address:port", when no server was chosen.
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
