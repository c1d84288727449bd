// Stand-in for UnityEngine.AudioClip: a handle with the length it is given, no samples. A new AudioClip() is the
// blank placeholder for missing sound.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; set; }
    }
}
