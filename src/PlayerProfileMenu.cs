/*
 * Per-player profile panel. The static helpers search every loaded panel: SetLocalPlayer marks
 * only the panels with the given index as local and clears the rest, and SetPlayerName sets the
 * name on each panel with that index.
 */
using TMPro;
using UnityEngine;

public class PlayerProfileMenu : MonoBehaviour
{
    public int playerIndex;

    public TextMeshProUGUI nameText;

    public bool isLocalPlayer;

    public static void SetLocalPlayer(int index)
    {
        foreach (PlayerProfileMenu menu in FindObjectsOfType<PlayerProfileMenu>())
        {
            // Every other panel is cleared, so only the given index stays local.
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
