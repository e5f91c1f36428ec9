using UnityEngine;

// The song's name, artist and charter shown with the pause menu.
public class SongDetails : MonoBehaviour
{
    // Shows the details, hides them, and refreshes them after a seek.
    public void ʻʵʷʶʻʿʲʲˀʴˀ()
    {
        gameObject.SetActive(true);
    }

    public void ʶʸʻˀʹʳʹʾˀʽʾ()
    {
        gameObject.SetActive(false);
    }

    public void ʴʴʻʲʸʹˁˁʻʺʷ()
    {
        ʻʵʷʶʻʿʲʲˀʴˀ();
    }
}
