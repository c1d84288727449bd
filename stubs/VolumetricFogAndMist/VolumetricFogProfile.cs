// Stand-in for VolumetricFogAndMist.VolumetricFogProfile: a fog settings asset that region data
// points at; an empty holder here.
using UnityEngine;

namespace VolumetricFogAndMist
{
    public class VolumetricFogProfile : ScriptableObject
    {
    }
}
