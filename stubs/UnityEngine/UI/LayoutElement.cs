// Stand-in for UnityEngine.UI.LayoutElement: keeps the sizes a layout group would read; nothing is laid out.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class LayoutElement : MonoBehaviour
    {
        public float minHeight = -1f;

        public float preferredWidth = -1f;
    }
}
