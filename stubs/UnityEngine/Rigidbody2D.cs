// Stand-in for UnityEngine.Rigidbody2D: holds velocity and the kinematic flag; the body moves by its velocity each
// frame (Physics2D.MoveBodies), with no gravity or collisions.
namespace UnityEngine
{
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }

        public bool isKinematic { get; set; }
    }
}
