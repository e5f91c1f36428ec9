using UnityEngine;

// The song's settings (speed, modifiers) a player can change from the pause menu.
public class SongSettingsMenu : MonoBehaviour
{
}
