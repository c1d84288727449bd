// Stand-in for UnityEngine.Sprite: a holder of its texture, rect and pivot. A new Sprite() is the blank
// placeholder for missing art.
namespace UnityEngine
{
    public sealed class Sprite : Object
    {
        public Texture2D texture { get; set; }

        public Rect rect { get; set; }

        public Vector2 pivot { get; set; }
    }
}
