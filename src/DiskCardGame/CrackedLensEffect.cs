using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The cracked camera lens seen through the viewfinder, and its shutter.
    /// </summary>
    public class CrackedLensEffect : ScreenEffect
    {
        [SerializeField]
        private GameObject lensOverlay;

        [SerializeField]
        private Animator shutterAnim;

        public override void SetIntensity(float intensity, float transitionDuration)
        {
            this.lensOverlay.SetActive(intensity > 0f);
        }

        public void SnapShutter()
        {
            this.shutterAnim.Play("snap", 0, 0f);
        }
    }
}
