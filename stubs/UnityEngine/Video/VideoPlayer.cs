// Stand-in for UnityEngine.Video.VideoPlayer: a holder of the clip, play state, time and speed; no frame is
// decoded and time does not advance by itself. The host ends a clip with ReachLoopPoint.
namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        private VideoClip videoClip;

        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler loopPointReached;

        public VideoClip clip
        {
            get
            {
                return videoClip;
            }
            set
            {
                videoClip = value;
                isPrepared = false;
            }
        }

        public double time { get; set; }

        public double length => videoClip != null ? videoClip.length : 0.0;

        public float playbackSpeed { get; set; } = 1f;

        public bool isPrepared { get; private set; }

        public bool isPlaying { get; private set; }

        public bool isPaused { get; private set; }

        public void Prepare()
        {
            isPrepared = true;
        }

        public void Play()
        {
            isPrepared = true;
            isPlaying = true;
            isPaused = false;
        }

        public void Pause()
        {
            isPlaying = false;
            isPaused = true;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
        }

        // Host-facing: the clip has played to its end; playback stops and loopPointReached fires.
        public void ReachLoopPoint()
        {
            time = length;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
