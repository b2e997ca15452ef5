// Stand-in for UnityEngine.Physics/GeometryUtility: ray casts against the enabled colliders' world boxes, frustum tests against a camera's box.
namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            // Each collider is tested as its axis-aligned world box, and the hit normal is the
            // reversed ray direction. Unity tests the true shape and reports the surface normal.
            foreach (Collider c in Collider.All())
            {
                RaycastHit hit;
                if (c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0
                    && c.Raycast(ray, out hit, maxDistance) && (!found || hit.distance < hitInfo.distance))
                {
                    hitInfo = hit;
                    found = true;
                }
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
        }
    }

    public static class GeometryUtility
    {
        // Left, right, bottom, top, near, far; normals point into the camera's view box.
        public static Plane[] CalculateFrustumPlanes(Camera camera)
        {
            // The planes assume an orthographic box whatever camera.orthographic says, whereas
            // Unity derives them from the camera's actual projection.
            Transform t = camera.transform;
            Vector3 p = t.position, r = t.rotation * Vector3.right, u = t.rotation * Vector3.up, f = t.rotation * Vector3.forward;
            float h = camera.orthographicSize, w = h * camera.aspect;
            return new[]
            {
                new Plane(r, w - Vector3.Dot(r, p)), new Plane(-r, w + Vector3.Dot(r, p)),
                new Plane(u, h - Vector3.Dot(u, p)), new Plane(-u, h + Vector3.Dot(u, p)),
                new Plane(f, -camera.nearClipPlane - Vector3.Dot(f, p)), new Plane(-f, camera.farClipPlane + Vector3.Dot(f, p)),
            };
        }

        public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
        {
            Vector3 c = bounds.center, e = bounds.extents;
            foreach (Plane pl in planes)
            {
                Vector3 n = pl.normal;
                float reach = System.Math.Abs(n.x) * e.x + System.Math.Abs(n.y) * e.y + System.Math.Abs(n.z) * e.z;
                if (pl.GetDistanceToPoint(c) + reach < 0f) return false;
            }
            return true;
        }
    }
}
