using UnityEngine;

// One player's panel on the online player selection screen: the choice it shows and whether the player is ready.
public class PlayerSelectionMenu : MonoBehaviour
{
    public int PlayerIndex;

    public byte selection;

    public bool isReady;

    public void ApplySelection(byte choice)
    {
        selection = choice;
    }

    public void SetReady()
    {
        isReady = true;
    }
}
