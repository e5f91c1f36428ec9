/*
 * Shows or hides the panel by switching its game object on or off.
 */
using UnityEngine;

public class SongDetails : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
