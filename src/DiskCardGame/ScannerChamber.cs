using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The chamber that scans newly built cards. Its light fades in while a card is scanned.
    /// </summary>
    public class ScannerChamber : ManagedBehaviour
    {
        [SerializeField]
        private Light scannerLight;

        [SerializeField]
        private float onIntensity = 1f;

        /// <summary>
        /// Fades the light on or off over 0.25 s, or switches it at once.
        /// </summary>
        public void ShowLightOn(bool lightOn, bool immediate)
        {
            float intensity = lightOn ? this.onIntensity : 0f;
            if (lightOn)
            {
                this.scannerLight.gameObject.SetActive(true);
            }
            if (immediate)
            {
                this.scannerLight.intensity = intensity;
                this.scannerLight.gameObject.SetActive(lightOn);
                return;
            }
            Tween.LightIntensity(this.scannerLight, intensity, 0.25f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
        }
    }
}
