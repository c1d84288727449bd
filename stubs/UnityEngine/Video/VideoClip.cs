// Stand-in for UnityEngine.Video.VideoClip: a clip handle with the length (seconds) it is given; no frames.
namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public double length { get; set; }
    }
}
