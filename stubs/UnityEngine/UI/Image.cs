// Stand-in for UnityEngine.UI.Image: a UI image (its sprite and fill); nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : Graphic
    {
        public Sprite sprite;

        public float fillAmount = 1f;
    }
}
