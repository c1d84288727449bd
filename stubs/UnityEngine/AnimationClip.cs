// Stand-in for UnityEngine.Motion and AnimationClip: a clip handle with the length it is given.
namespace UnityEngine
{
    public class Motion : Object
    {
    }

    public sealed class AnimationClip : Motion
    {
        public float length { get; set; }
    }
}
