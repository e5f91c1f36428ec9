using UnityEngine;

// The panel for joining by hand: the server chosen in the list when it asks for a password, or none when an address
// is to be typed.
public class ServerDetails : MonoBehaviour
{
    public ServerEntry server;

    public void StartJoin(ServerEntry server = null)
    {
        this.server = server;
        gameObject.SetActive(true);
    }
}
