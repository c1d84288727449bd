// Stand-in for UnityEngine.Rendering.SortingGroup: holds the sorting layer and order of a group of renderers.
namespace UnityEngine.Rendering
{
    public sealed class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";

        public int sortingOrder { get; set; }
    }
}
