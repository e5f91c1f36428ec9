/*
 * Button handlers that load Gameplay to continue, or the main menu to quit.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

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
