// Stand-in for UnityEngine.RectTransform: a UI transform with a 2D position and a size; nothing is laid out.
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        // The size, with the anchors together at one point (so it is the whole size of the rect).
        public Vector2 sizeDelta;

        // With the anchors at the parent's pivot, the anchored position is the local position's x and y.
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector3 anchoredPosition3D
        {
            get { return localPosition; }
            set { localPosition = value; }
        }

        // The point the rect is placed and scaled around, as a fraction of its size.
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        // The rect around the pivot.
        public Rect rect
        {
            get { return new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y); }
        }

        internal override void CopyLocalTo(Transform other)
        {
            base.CopyLocalTo(other);
            if (other is RectTransform rectTransform)
            {
                rectTransform.sizeDelta = sizeDelta;
                rectTransform.pivot = pivot;
            }
        }
    }
}
