using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Old-television image effect on a camera: scan lines and static. Turned on and off through
    /// enabled; staticMagnetude sets how strong the static is.
    /// </summary>
    public class OLDTVScreen : MonoBehaviour
    {
        public float staticMagnetude = 0.15f;
    }
}
