/*
 * Enter opens the menu and copies the global game mode for display, Connect passes a session
 * request to the network manager, and Quit closes the menu and disconnects.
 */
using TMPro;
using UnityEngine;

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
