// Stand-in for UnityEngine.Rigidbody2D: a 2D body (no gravity, no mass) that moves by its velocity each fixed step, after which contacts are found (see Collider2D).
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        private static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        public Vector2 velocity;

        public bool freezeRotation;

        static Rigidbody2D()
        {
            Engine.PhysicsStep += Step;
        }

        public Rigidbody2D()
        {
            bodies.Add(this);
        }

        private static void Step()
        {
            bodies.RemoveAll(b => b.destroyed);
            foreach (Rigidbody2D body in bodies.ToArray())
            {
                if (body.gameObject.inScene && body.gameObject.activeInHierarchy)
                {
                    Vector3 position = body.transform.position;
                    body.transform.position = new Vector3(position.x + body.velocity.x * Time.fixedDeltaTime, position.y + body.velocity.y * Time.fixedDeltaTime, position.z);
                }
            }
            Collider2D.FindContacts();
        }
    }
}
