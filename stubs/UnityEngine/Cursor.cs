// Stand-in for UnityEngine.Cursor: holds whether the system pointer is shown.
namespace UnityEngine
{
    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
