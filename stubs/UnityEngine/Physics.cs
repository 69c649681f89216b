// Stand-in for the Unity engine: box colliders, rigidbodies, the character controller and the sphere check.
using System;
using System.Linq;

namespace UnityEngine
{
    // A box: center and size in the object's space.
    public class Collider : Component
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);
        public bool isTrigger;

        internal (Vector3 min, Vector3 max) Bounds()
        {
            var r = transform.rotation;
            var mid = transform.position + r * center;
            Vector3 a = r * new Vector3(size.x / 2, 0, 0), b = r * new Vector3(0, size.y / 2, 0), c = r * new Vector3(0, 0, size.z / 2);
            var extent = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
            return (mid - extent, mid + extent);
        }

        internal bool Overlaps(Collider other)
        {
            var (a, b) = (Bounds(), other.Bounds());
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;

        /// <summary>
        /// Adds the force to the velocity as is, unlike Unity's default mode, which scales it by
        /// mass and time step.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force;
    }

    public class CharacterController : Collider
    {
        // Moves the object and stops it on top of a solid collider it would sink into.
        public void Move(Vector3 motion)
        {
            float bottom = Bounds().min.y;
            transform.position += motion;
            // Unlike Unity, which blocks and slides, this only lifts the object onto colliders it
            // overlaps after moving.
            foreach (var c in Engine.All<Collider>().Where(c => c.enabled && !c.isTrigger && c.gameObject != gameObject && Overlaps(c)))
            {
                float top = c.Bounds().max.y;
                if (bottom >= top - 0.01f)
                {
                    transform.position += new Vector3(0, top - Bounds().min.y, 0);
                }
            }
        }
    }

    public static class Physics
    {
        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => Engine.All<Collider>().Any(c =>
        {
            var (min, max) = c.Bounds();
            float dx = Mathf.Clamp(position.x, min.x, max.x) - position.x, dy = Mathf.Clamp(position.y, min.y, max.y) - position.y, dz = Mathf.Clamp(position.z, min.z, max.z) - position.z;
            return c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && dx * dx + dy * dy + dz * dz <= radius * radius;
        });
    }
}
