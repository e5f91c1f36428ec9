using UnityEngine;
using UnityEngine.SceneManagement;

// The player selection screen before an online song: continue to the song, or leave.
public class PlayerSelectionCanvas : MonoBehaviour
{
    public void ContinueSelection()
    {
        SceneManager.LoadScene("Gameplay");
    }

    public void QuitSelection()
    {
        SceneManager.LoadScene("Main Menu");
    }
}
