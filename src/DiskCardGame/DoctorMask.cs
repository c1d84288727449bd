using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The doctor's mask worn for the duplicate merge. Its own eyes show while the side head talks.
    /// </summary>
    public class DoctorMask : MonoBehaviour
    {
        [SerializeField]
        private GameObject eyes;

        public void SetEyesActive(bool active)
        {
            this.eyes.SetActive(active);
        }
    }
}
