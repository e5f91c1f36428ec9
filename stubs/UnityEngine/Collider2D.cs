// Stand-in for UnityEngine.Collider2D: a 2D shape; touching bounds (one side on a Rigidbody2D) get OnCollisionEnter2D once per contact, and bodies are pushed out of colliders without one.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        private static readonly List<Collider2D> colliders = new List<Collider2D>();

        // The pairs that touched at the last step, by instance ids.
        private static HashSet<long> contacts = new HashSet<long>();

        // How near two shapes count as touching, as Physics2D.defaultContactOffset.
        private const float ContactOffset = 0.01f;

        public Vector2 offset;

        protected Collider2D()
        {
            colliders.Add(this);
        }

        // Half the width and height of the shape before the transform's scale.
        internal abstract Vector2 HalfSize { get; }

        internal static void FindContacts()
        {
            colliders.RemoveAll(c => c.destroyed);
            List<Collider2D> live = colliders.Where(c => c.enabled && c.gameObject.inScene && c.gameObject.activeInHierarchy).ToList();
            HashSet<long> touching = new HashSet<long>();
            List<Collider2D> entered = new List<Collider2D>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Rigidbody2D a = live[i].GetComponentInParent<Rigidbody2D>(), b = live[j].GetComponentInParent<Rigidbody2D>();
                    if ((a == null && b == null) || a == b || !live[i].Touches(live[j]))
                    {
                        continue;
                    }
                    if (a == null || b == null)
                    {
                        PushOut(a ?? b, a == null ? live[j] : live[i], a == null ? live[i] : live[j]);
                    }
                    long pair = ((long)live[i].GetInstanceID() << 32) | (uint)live[j].GetInstanceID();
                    touching.Add(pair);
                    if (!contacts.Contains(pair))
                    {
                        entered.Add(live[i]);
                        entered.Add(live[j]);
                    }
                }
            }
            contacts = touching;
            for (int i = 0; i < entered.Count; i += 2)
            {
                entered[i].Tell(entered[i + 1]);
                entered[i + 1].Tell(entered[i]);
            }
        }

        /// <summary>
        /// Only collider is filled in, and only OnCollisionEnter2D is sent; Unity also fills in
        /// contacts and sends OnCollisionStay2D and OnCollisionExit2D.
        /// </summary>
        private void Tell(Collider2D other)
        {
            Collision2D collision = new Collision2D { collider = other };
            foreach (MonoBehaviour behaviour in gameObject.GetComponents<MonoBehaviour>())
            {
                Engine.Send(behaviour, "OnCollisionEnter2D", collision);
            }
        }

        /// <summary>
        /// Compares axis-aligned boxes built from position, offset and scale, and ignores rotation,
        /// whereas Unity's colliders turn with the transform and keep their true shape.
        /// </summary>
        private bool Touches(Collider2D other)
        {
            Vector2 centre = Centre(), otherCentre = other.Centre(), half = ScaledHalfSize(), otherHalf = other.ScaledHalfSize();
            return Mathf.Abs(centre.x - otherCentre.x) < half.x + otherHalf.x + ContactOffset && Mathf.Abs(centre.y - otherCentre.y) < half.y + otherHalf.y + ContactOffset;
        }

        // Moves the body by the shorter way out of the solid collider.
        private static void PushOut(Rigidbody2D body, Collider2D moving, Collider2D solid)
        {
            Vector2 centre = moving.Centre(), solidCentre = solid.Centre(), half = moving.ScaledHalfSize(), solidHalf = solid.ScaledHalfSize();
            float dx = centre.x - solidCentre.x, dy = centre.y - solidCentre.y;
            float px = half.x + solidHalf.x - Mathf.Abs(dx), py = half.y + solidHalf.y - Mathf.Abs(dy);
            if (px <= 0f || py <= 0f)
            {
                return;
            }
            Vector3 position = body.transform.position;
            body.transform.position = px < py ? new Vector3(position.x + (dx < 0f ? -px : px), position.y, position.z) : new Vector3(position.x, position.y + (dy < 0f ? -py : py), position.z);
        }

        private Vector2 Centre()
        {
            Vector3 position = transform.position, scale = transform.lossyScale;
            return new Vector2(position.x + offset.x * scale.x, position.y + offset.y * scale.y);
        }

        private Vector2 ScaledHalfSize()
        {
            Vector3 scale = transform.lossyScale;
            return new Vector2(HalfSize.x * Mathf.Abs(scale.x), HalfSize.y * Mathf.Abs(scale.y));
        }
    }
}
