// Stand-in for UnityEngine.Animation (the legacy clip player): records the clip played; nothing moves.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        // Host-facing: the clip last played (null for the default clip), and whether it is "playing".
        public string LastPlayedClip { get; private set; }

        public bool isPlaying { get; private set; }

        public bool Play()
        {
            LastPlayedClip = null;
            isPlaying = true;
            return true;
        }

        public bool Play(string animation)
        {
            LastPlayedClip = animation;
            isPlaying = true;
            return true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }
}
