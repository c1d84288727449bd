using System;
using System.Collections;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// Eyelids over the screen: intensity 0 is open, 1 is shut. The mask shader reads the
    /// "_Intensity" value, which moves over the given duration.
    /// </summary>
    public class EyelidMaskEffect : ScreenEffect
    {
        [SerializeField]
        private Renderer maskRenderer;

        private const string INTENSITY_PROPERTY = "_Intensity";

        public override void SetIntensity(float intensity, float transitionDuration)
        {
            Material material = this.maskRenderer.material;
            Tween.Stop(material.GetInstanceID());
            if (transitionDuration <= 0f)
            {
                material.SetFloat(INTENSITY_PROPERTY, intensity);
            }
            else
            {
                Tween.ShaderFloat(material, INTENSITY_PROPERTY, intensity, transitionDuration, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
            }
        }

        /// <summary>
        /// Shuts the eyes, runs the action while they are shut, and opens them to where they were.
        /// A higher speed blinks faster.
        /// </summary>
        public IEnumerator Blink(Action whileClosed, float speed = 1f)
        {
            float openIntensity = this.maskRenderer.material.GetFloat(INTENSITY_PROPERTY);
            this.SetIntensity(1f, 0.1f / speed);
            yield return new WaitForSeconds(0.1f / speed);
            if (whileClosed != null)
            {
                whileClosed();
            }
            yield return new WaitForSeconds(0.1f / speed);
            this.SetIntensity(openIntensity, 0.15f / speed);
            yield return new WaitForSeconds(0.15f / speed);
        }
    }
}
