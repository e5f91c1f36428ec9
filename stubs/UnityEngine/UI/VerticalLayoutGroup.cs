// Stand-in for UnityEngine.UI.VerticalLayoutGroup: stacks its children in a column; nothing is laid out.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class VerticalLayoutGroup : MonoBehaviour
    {
    }
}
