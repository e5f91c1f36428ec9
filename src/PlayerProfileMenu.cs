using TMPro;
using UnityEngine;

// A player's slot in the menus: its name, and whether it is this client's player online.
public class PlayerProfileMenu : MonoBehaviour
{
    public int playerIndex;

    public TextMeshProUGUI nameText;

    public bool isLocalPlayer;

    public static void SetLocalPlayer(int index)
    {
        foreach (PlayerProfileMenu menu in FindObjectsOfType<PlayerProfileMenu>())
        {
            menu.isLocalPlayer = menu.playerIndex == index;
        }
    }

    public static void SetPlayerName(int index, string name)
    {
        foreach (PlayerProfileMenu menu in FindObjectsOfType<PlayerProfileMenu>())
        {
            if (menu.playerIndex == index)
            {
                menu.nameText.text = name;
            }
        }
    }
}
