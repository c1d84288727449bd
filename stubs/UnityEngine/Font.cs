// Stand-in for UnityEngine.Font: a named handle; nothing is rasterised. A new Font() is the blank placeholder.
namespace UnityEngine
{
    public sealed class Font : Object
    {
    }
}
