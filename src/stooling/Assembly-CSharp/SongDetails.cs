using UnityEngine;

public class SongDetails : MonoBehaviour
{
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
