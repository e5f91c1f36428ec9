using UnityEngine;
using UnityEngine.SceneManagement;

// The results screen after a song: leaving it goes back to the song list, continuing plays the next song.
public class EndOfSong : MonoBehaviour
{
    public void CloseResults()
    {
        SceneManager.LoadScene("Main Menu");
    }

    public void ContinueResults()
    {
        SceneManager.LoadScene("Gameplay");
    }
}
