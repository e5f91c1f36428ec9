// Stand-in for UnityEngine.Canvas: the root of a UI, keeping its render mode and scale; nothing is drawn.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode = RenderMode.ScreenSpaceOverlay;

        public float scaleFactor = 1f;

        public float referencePixelsPerUnit = 100f;

        // No Canvas above it.
        public bool isRootCanvas
        {
            get { return transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null; }
        }
    }
}
