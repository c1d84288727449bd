/*
 * Screen effect that, given a positive intensity, turns on chromatic aberration, a set of sprites
 * and an audio source. It also records the wizard eye state on the run, reveals the
 * WizardEyeVisible camera layer and starts fading the sprites, audio and aberration back to zero.
 * Start reveals the layer again when the component starts in a run that already holds that state.
 */
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
    public class WizardEyeEffect : ScreenEffect
    {
        [SerializeField]
        private GameObject spritesParent;

        [SerializeField]
        private AudioSource audioSource;

        public const string EYE_LAYER_NAME = "WizardEyeVisible";

        private void Start()
        {
            if (RunState.Run.eyeState == EyeballState.Wizard)
            {
                ShowHiddenLayer();
            }
        }

        public override void SetIntensity(float intensity, float transitionDuration)
        {
            // Any value above zero counts as on; the size of intensity and transitionDuration are
            // not used. Zero or less turns off the sprites, audio and aberration, but leaves
            // eyeState and the revealed layer as they were.
            bool show = (intensity > 0f);
            Singleton<CameraEffects>.Instance.SetChromaticAberrationEnabled(show);
            spritesParent.SetActive(show);
            audioSource.enabled = show;

            if (show)
            {
                RunState.Run.eyeState = EyeballState.Wizard;
                audioSource.volume = 0.6f;
                ShowHiddenLayer();
                FadeOutEffect();
            }
        }

        private void ShowHiddenLayer()
        {
            Singleton<CameraEffects>.Instance.ShowLayer(EYE_LAYER_NAME);
        }

        private void FadeOutEffect()
        {
            foreach (SpriteRenderer sprite in spritesParent.GetComponentsInChildren<SpriteRenderer>())
            {
                // Fades only the alpha to 0 and keeps each sprite's colour, with a duration of 10
                // * 10 = 100 after a delay of 0.5 * 10 = 5.
                Tween.ShaderColor(sprite.material, "_Color", new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f), 10 * 10f, 0.5f * 10f, Tween.EaseLinear, Tween.LoopType.None, null, null, true);
            }
            
            // Audio volume and aberration intensity fade to 0 over the same 100 as the sprites,
            // but without the delay.
            AudioController.Instance.FadeSourceVolume(audioSource, 0f, 10f * 10, true);
            Singleton<CameraEffects>.Instance.SetChromaticAberrationIntensity(0f, 10 * 10);
        }
    }
}
