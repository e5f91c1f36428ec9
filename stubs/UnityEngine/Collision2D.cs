// Stand-in for UnityEngine.Collision2D: what OnCollisionEnter2D is told about a contact.
namespace UnityEngine
{
    public sealed class Collision2D
    {
        // The other object's collider.
        public Collider2D collider { get; internal set; }
    }
}
