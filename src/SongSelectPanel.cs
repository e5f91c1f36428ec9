using UnityEngine;

// The component on each song-list row that SongListAdder hands to SongSelect.
public class SongSelectPanel : MonoBehaviour
{
}
