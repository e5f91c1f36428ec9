using UnityEngine;
using UnityEngine.SceneManagement;

// The results screen after a song. Closing it goes back to the menu, or plays the song again when a restart was asked
// for with it; continuing plays the setlist's next song, or goes back to the menu after the last one.
public class EndOfSong : MonoBehaviour
{
    private bool closing;

    public void CloseResults()
    {
        closing = true;
    }

    public void ContinueResults()
    {
        GlobalVariables globals = GlobalVariables.instance;
        if (++globals.setlistIndex < SongLibrary.SongBuffer.Count)
        {
            globals.trackMetaData = SongLibrary.SongBuffer[globals.setlistIndex];
            SceneManager.LoadScene("Gameplay");
            return;
        }
        SceneManager.LoadScene("Main Menu");
    }

    private void Update()
    {
        if (closing)
        {
            closing = false;
            SceneManager.LoadScene(GlobalVariables.instance.restartRequested ? "Gameplay" : "Main Menu");
            GlobalVariables.instance.restartRequested = false;
        }
    }
}
