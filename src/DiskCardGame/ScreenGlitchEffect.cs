using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// A burst of screen glitching: the glitch overlay shows for the given duration, then switches
    /// off. A new call restarts the burst; intensity 0 stops it.
    /// </summary>
    public class ScreenGlitchEffect : ScreenEffect
    {
        [SerializeField]
        private GameObject glitchOverlay;

        private const float DEFAULT_DURATION = 0.2f;

        public void SetIntensity(float intensity)
        {
            this.SetIntensity(intensity, DEFAULT_DURATION);
        }

        public override void SetIntensity(float intensity, float duration)
        {
            base.StopAllCoroutines();
            this.glitchOverlay.SetActive(intensity > 0f);
            if (intensity > 0f)
            {
                base.StartCoroutine(this.EndAfter(duration));
            }
        }

        private IEnumerator EndAfter(float duration)
        {
            yield return new WaitForSeconds(duration);
            this.glitchOverlay.SetActive(false);
        }
    }
}
