// Stand-in for UnityEngine.AudioBehaviour and AudioSource: holds the clip and settings it is given; Play and
// Stop only set isPlaying, no sound is made.
namespace UnityEngine
{
    public class AudioBehaviour : Behaviour
    {
    }

    public sealed class AudioSource : AudioBehaviour
    {
        public AudioClip clip { get; set; }

        public float volume { get; set; } = 1f;

        public float pitch { get; set; } = 1f;

        public float time { get; set; }

        public bool loop { get; set; }

        public float reverbZoneMix { get; set; } = 1f;

        public float dopplerLevel { get; set; } = 1f;

        public float spatialBlend { get; set; }

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
