// Stand-in for UnityEngine.Canvas: holds its sorting order; lays out and draws nothing.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        // Text layout is computed on demand (see TextGenerator), so there is nothing to bring up to date.
        public static void ForceUpdateCanvases()
        {
        }
    }
}
