// Stand-in for UnityEngine.Sprite: a holder of its pivot. A new Sprite() is the blank
// placeholder for missing art.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Vector2 pivot { get; set; }
    }
}
