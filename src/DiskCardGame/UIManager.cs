/*
 * Holds scene references for the main UI and drives the two corner control hints. Each hint method
 * swaps the frame list of the hint's AnimatingSprite to a two-frame pair and restarts it. It then
 * calls SetControlsHintShown, which fires the Animator's show or hide trigger and plays a sound
 * only when that side's tracked visibility actually changes.
 */
using I2.TextAnimation;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DiskCardGame
{
    public class UIManager : Singleton<UIManager>
    {
        [SerializeField]
        private Animator controlsHintRight;

        [SerializeField]
        private Animator controlsHintLeft;

        [SerializeField]
        private Sprite viewButtonsSprite;

        [SerializeField]
        private Sprite downViewButtonSprite;

        [SerializeField]
        private Sprite upViewButtonSprite;

        [SerializeField]
        private Sprite upDownViewSpriteFaded;

        [SerializeField]
        private Sprite leftButtonSprite;

        [SerializeField]
        private Sprite rightButtonSprite;

        [SerializeField]
        private Sprite leftButtonSpriteFaded;

        [SerializeField]
        private Sprite rightButtonSpriteFaded;

        [SerializeField]
        private Sprite movementButtonsSprite;

        [SerializeField]
        private Canvas uiCanvas;

        [SerializeField]
        private OLDTVScreen tvScreenEffect;

        [SerializeField]
        private UnityStandardAssets.ImageEffects.NoiseAndGrain noiseEffect;

        /// <summary>
        /// Record what was last requested for each side, so repeated calls don't retrigger the
        /// animation or the sound.
        /// </summary>
        private bool rightHintShown;

        private bool leftHintShown;

        public ScreenEffectsLayer Effects
        {
            get
            {
                // Searched among children on each access; the result is not cached.
                return this.GetComponentInChildren<ScreenEffectsLayer>();
            }
        }

        public Canvas Canvas
        {
            get
            {
                return this.uiCanvas;
            }
        }

        public UnityStandardAssets.ImageEffects.NoiseAndGrain NoiseEffect
        {
            get
            {
                return this.noiseEffect;
            }
        }

        public void SetTVScreenEffectEnabled(bool effectEnabled)
        {
            this.tvScreenEffect.enabled = effectEnabled;
        }

        public void ShowDownViewButton()
        {
            var sprites = controlsHintRight.GetComponent<AnimatingSprite>();
            // Frame 0 is the active button and frame 1 its faded form, and playback restarts from
            // frame 0.
            sprites.frames = new List<Sprite> { downViewButtonSprite, upDownViewSpriteFaded };
            controlsHintRight.GetComponent<AnimatingSprite>().StartFromBeginning();

            this.SetControlsHintShown();
        }

        public void ShowUpViewButton()
        {
            var sprites = controlsHintRight.GetComponent<AnimatingSprite>();
            sprites.frames = new List<Sprite> { upViewButtonSprite, upDownViewSpriteFaded };
            controlsHintRight.GetComponent<AnimatingSprite>().StartFromBeginning();

            this.SetControlsHintShown();
        }

        public void ShowMovementButtons()
        {
            var sprites = controlsHintRight.GetComponent<AnimatingSprite>();
            // The same sprite twice keeps the two-frame shape but shows no change between frames.
            sprites.frames = new List<Sprite> { movementButtonsSprite, movementButtonsSprite };
            controlsHintRight.GetComponent<AnimatingSprite>().StartFromBeginning();

            this.SetControlsHintShown();
        }

        public void ShowRulebookHint()
        {
            var leftSprites = controlsHintLeft.GetComponent<AnimatingSprite>();
            leftSprites.frames = new List<Sprite> { leftButtonSprite, leftButtonSpriteFaded };
            controlsHintLeft.GetComponent<AnimatingSprite>().StartFromBeginning();

            var rigthSprites = controlsHintRight.GetComponent<AnimatingSprite>();
            rigthSprites.frames = new List<Sprite> { rightButtonSprite, rightButtonSpriteFaded };
            controlsHintRight.GetComponent<AnimatingSprite>().StartFromBeginning();

            this.SetControlsHintShown();
            // Shows the right hint and then the left, each with its own trigger and sound.
            this.SetControlsHintShown(true, false);
        }

        public void SetControlsHintShown(bool shown = true, bool right = true)
        {
            // Example: calling with shown true for the right side while rightHintShown is already
            // true does nothing, not even a sound.
            if ((right && this.rightHintShown != shown) || (!right && this.leftHintShown != shown))
            {
                (right ? controlsHintRight : controlsHintLeft).SetTrigger((shown ? "show" : "hide"));

                if (right)
                {
                    this.rightHintShown = shown;
                }
                else
                {
                    this.leftHintShown = shown;
                }

                // Showing both sides, as ShowRulebookHint does, requests this sound twice in the
                // same frame.
                AudioController.Instance.PlaySound2D((shown ? "ui_hint_appear" : "ui_hint_disappear"), loop: false, volume: 0.25f,
                    repetition: new AudioParams.Repetition(0.1f));
            }
        }
    }
}
