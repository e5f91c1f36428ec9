using TMPro;
using UnityEngine;

// The online lobby screen: the players' names and latencies, the game mode, entering and leaving, and joining a server.
public class OnlineMenu : MonoBehaviour
{
    public TextMeshProUGUI latencyText;

    public StrikeCore.GameMode shownGameMode;

    public bool isOpen;

    public void RefreshGameMode()
    {
        shownGameMode = GlobalVariables.instance.gameMode;
    }

    public void Enter()
    {
        isOpen = true;
        RefreshGameMode();
    }

    // Joins the server the request names: a relay code "address:port" from the server list, or Host and Port.
    public void Connect(ConnectRequest request)
    {
        CHNetManager.instance.ConnectSessionOnly(request);
    }

    public void Quit()
    {
        isOpen = false;
        CHNetManager.instance.Disconnect();
    }
}
