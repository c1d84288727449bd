// Stand-in for UnityEngine.Collider and BoxCollider: holders of the enabled flag and box shape; they collide
// with nothing. The host puts one under the pointer through Physics.PointerHit.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;
    }
}
