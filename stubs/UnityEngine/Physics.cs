// Stand-in for UnityEngine.Physics, Ray and RaycastHit: nothing is simulated; a raycast hits the collider that
// the host put under the pointer (PointerHit) when it is enabled, active and on a layer in the mask.
namespace UnityEngine
{
    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }

        public Vector3 origin { get; set; }

        public Vector3 direction { get; set; }
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Vector3 point, float distance)
        {
            this.collider = collider;
            this.point = point;
            this.distance = distance;
        }

        public Collider collider { get; }

        public Transform transform => collider != null ? collider.transform : null;

        public Vector3 point { get; }

        public float distance { get; }
    }

    public static class Physics
    {
        // Host-facing: the collider under the pointer, or null for none.
        public static Collider PointerHit;

        public static bool autoSimulation { get; set; } = true;

        public static void Simulate(float step)
        {
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Collider hit = PointerHit;
            if (hit == null || !hit.enabled || !hit.gameObject.activeInHierarchy || (layerMask & (1 << hit.gameObject.layer)) == 0)
            {
                return false;
            }
            Vector3 point = hit.transform.position;
            hitInfo = new RaycastHit(hit, point, Vector3.Distance(ray.origin, point));
            return true;
        }
    }
}
