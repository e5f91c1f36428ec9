/*
 * Leaves the results screen. ContinueResults moves on to the next song in the shared setlist
 * buffer, or to the main menu when the buffer is used up. CloseResults only sets a flag; the next
 * Update turns that flag into a load of Gameplay if a restart was requested, or of the main menu
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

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
        // The index is advanced before the check: with 3 buffered songs and index 2, it becomes 3
        // and the main menu loads.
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
            // Cleared after use so a later close does not restart again.
            GlobalVariables.instance.restartRequested = false;
        }
    }
}
