// Stand-in for UnityStandardAssets.ImageEffects.PostEffectsBase: the base of the camera image
// effects; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class PostEffectsBase : MonoBehaviour
    {
    }
}
