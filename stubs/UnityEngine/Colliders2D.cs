// Stand-in for UnityEngine.Collider2D and BoxCollider2D: holders; they collide with nothing. The host puts one
// under the pointer through Physics2D.PointerHit2D, and calls trigger callbacks itself.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
    }
}
