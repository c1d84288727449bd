// Stand-in for UnityEngine.TextMesh: holds the text and character size it is given; draws nothing.
namespace UnityEngine
{
    public sealed class TextMesh : Component
    {
        public string text { get; set; }

        public float characterSize { get; set; } = 1f;
    }
}
