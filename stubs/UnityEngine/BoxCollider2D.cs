// Stand-in for UnityEngine.BoxCollider2D: a rectangle of the given size around the collider's offset.
namespace UnityEngine
{
    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 HalfSize
        {
            get { return new Vector2(size.x * 0.5f, size.y * 0.5f); }
        }
    }
}
