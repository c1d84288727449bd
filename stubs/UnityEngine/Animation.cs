// Stand-in for UnityEngine.Animation (the legacy clip player): records the clip played; nothing moves.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        // Host-facing: the clip last played (null for the default clip).
        public string LastPlayedClip { get; private set; }

        public bool Play()
        {
            LastPlayedClip = null;
            return true;
        }

        public bool Play(string animation)
        {
            LastPlayedClip = animation;
            return true;
        }

        public void Stop()
        {
        }
    }
}
