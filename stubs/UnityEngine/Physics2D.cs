// Stand-in for UnityEngine.Physics2D and RaycastHit2D: bodies only move by their velocity; a raycast hits the collider that the
// host put under the pointer (PointerHit2D) when it is enabled, active and on a layer in the mask.
namespace UnityEngine
{
    public struct RaycastHit2D
    {
        internal RaycastHit2D(Collider2D collider, Vector2 point)
        {
            this.collider = collider;
            this.point = point;
        }

        public Collider2D collider { get; }

        public Transform transform => collider != null ? collider.transform : null;

        public Vector2 point { get; }
    }

    public static class Physics2D
    {
        // Host-facing: the 2D collider under the pointer, or null for none.
        public static Collider2D PointerHit2D;

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            Collider2D hit = PointerHit2D;
            if (hit == null || !hit.enabled || !hit.gameObject.activeInHierarchy || (layerMask & (1 << hit.gameObject.layer)) == 0)
            {
                return default(RaycastHit2D);
            }
            return new RaycastHit2D(hit, hit.transform.position);
        }

        // For the frame loop, once a frame: each active body moves by its velocity (no gravity, no collisions).
        internal static void MoveBodies(float deltaTime)
        {
            foreach (Rigidbody2D body in EngineLoop.FindActive<Rigidbody2D>())
            {
                if (body.velocity != Vector2.zero)
                {
                    body.transform.position += (Vector3)(body.velocity * deltaTime);
                }
            }
        }
    }
}
