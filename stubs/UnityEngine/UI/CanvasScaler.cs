// Stand-in for UnityEngine.UI.CanvasScaler: keeps the reference resolution the UI was laid out for.
namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : MonoBehaviour
    {
        public Vector2 referenceResolution = new Vector2(800f, 600f);
    }
}
