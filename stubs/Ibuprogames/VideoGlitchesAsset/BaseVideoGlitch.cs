// Stand-in for Ibuprogames.VideoGlitchesAsset.BaseVideoGlitch: the base of the camera glitch
// effects, switched with enabled; nothing is rendered.
using UnityEngine;

namespace Ibuprogames.VideoGlitchesAsset
{
    public class BaseVideoGlitch : MonoBehaviour
    {
    }
}
