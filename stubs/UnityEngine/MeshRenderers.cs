// Stand-in for UnityEngine.MeshRenderer, SkinnedMeshRenderer, MeshFilter and Mesh: renderer holders and a mesh
// handle without geometry.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public sealed class Mesh : Object
    {
    }
}
