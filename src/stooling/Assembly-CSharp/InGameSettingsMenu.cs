using UnityEngine;

// The game settings a player can change from the pause menu.
public class InGameSettingsMenu : MonoBehaviour
{
}
