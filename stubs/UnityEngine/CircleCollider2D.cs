// Stand-in for UnityEngine.CircleCollider2D: a circle of the given radius, bounded by its square for contacts.
namespace UnityEngine
{
    public sealed class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 HalfSize
        {
            get { return new Vector2(radius, radius); }
        }
    }
}
