// Stand-in for UnityEngine.AudioListener: holds the master volume; hears nothing.
namespace UnityEngine
{
    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
    }
}
