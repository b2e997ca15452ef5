// Stand-in for UnityEngine's colliders and rigidbodies: they keep their shape and flags; 3D colliders answer ray casts against their world box.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        // Every collider made, as the physics world knows them; destroyed ones drop out when read.
        static readonly List<Collider> s_all = new List<Collider>();
        public Collider() { s_all.Add(this); }
        internal static Collider[] All() { s_all.RemoveAll(c => c == null); return s_all.ToArray(); }

        // The world-space box this collider covers (a point at the transform for a shapeless collider).
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            float distance;
            if (!bounds.IntersectRay(ray, out distance) || distance > maxDistance) return false;
            Vector3 point = ray.GetPoint(distance);
            hitInfo.point = point;
            hitInfo.distance = distance;
            hitInfo.normal = -ray.direction;
            hitInfo.collider = this;
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds { get { return WorldSpace.ToWorld(transform, center, size); } }
    }

    public class Collider2D : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Vector2 offset;

        public virtual Bounds bounds { get { return new Bounds(transform.position + (Vector3)offset, Vector3.zero); } }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Bounds b = WorldSpace.ToWorld(transform, offset, new Vector3(2f * radius, 2f * radius, 0f));
                float r = Mathf.Max(b.extents.x, b.extents.y);
                return new Bounds(b.center, new Vector3(2f * r, 2f * r, 0f));
            }
        }
    }

    public class Collision2D { }

    public class Rigidbody : Component { }
}
