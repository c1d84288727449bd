// Stand-in for the post-processing add-on's PostProcessVolume: holds its blend weight; applies no effect.
namespace UnityEngine.Rendering.PostProcessing
{
    public sealed class PostProcessVolume : MonoBehaviour
    {
        public float weight = 1f;
    }
}
