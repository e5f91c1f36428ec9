// Stand-in for UnityEngine.UI.Graphic: the base of UI images and texts; keeps the colour; nothing is drawn.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;

        public RectTransform rectTransform
        {
            get { return GetComponent<RectTransform>(); }
        }
    }
}
