/*
 * Drives the camera's screen effects from one place: callers set or tween values, and
 * ManagedUpdate advances each tween by the frame's delta time. Four TweenedValue instances hold
 * fog alpha, blur, oil painting and chromatic aberration, and the chromatic aberration value is
 * the one this class writes to a component, as the post-process volume weight. Shake and StopShake
 * both return the camera to the local position captured in Awake, so Awake must run before either.
 * The other calls toggle objects, volumes or culling bits directly, with no tweening.
 */
using Pixelplacement;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using VolumetricFogAndMist;

namespace DiskCardGame
{
    /// <summary>
    /// Effects on the 3D camera: fades, shakes, fog, blur, oil painting, chromatic aberration,
    /// colour correction, extra culling layers and the underwater look. Tweened values move
    /// linearly over the given duration; a duration of 0 sets them at once.
    /// </summary>
    public class CameraEffects : Singleton<CameraEffects>
    {
        [SerializeField]
        private Animator fadeAnim;

        [SerializeField]
        private GameObject fog;

        [SerializeField]
        private GameObject underwaterEffect;

        [SerializeField]
        private PostProcessVolume chromaticAberrationVolume;

        [SerializeField]
        private PostProcessVolume colorCorrectionVolume;

        private VolumetricFogProfile fogProfile;

        private TweenedValue fogAlpha = new TweenedValue();

        private TweenedValue blurAmount = new TweenedValue();

        private TweenedValue oilPaintingIntensity = new TweenedValue();

        private TweenedValue chromaticAberrationIntensity = new TweenedValue();

        /// <summary>
        /// Resting position for shakes, captured once in Awake; if the camera's local position is
        /// moved later, Shake and StopShake still return it to this spot.
        /// </summary>
        private Vector3 defaultLocalPosition;

        public ScreenEffectsLayer EffectsLayer
        {
            get
            {
                // Looked up in the children on every access rather than cached.
                return base.GetComponentInChildren<ScreenEffectsLayer>();
            }
        }

        private void Awake()
        {
            this.defaultLocalPosition = base.transform.localPosition;
        }

        public override void ManagedUpdate()
        {
            this.fogAlpha.Update(Time.deltaTime);
            this.blurAmount.Update(Time.deltaTime);
            this.oilPaintingIntensity.Update(Time.deltaTime);
            // Every tween is advanced each frame. The weight is written only on frames where the
            // value moved, and the null check lets this loop run with no volume assigned.
            if (this.chromaticAberrationIntensity.Update(Time.deltaTime) && this.chromaticAberrationVolume != null)
            {
                this.chromaticAberrationVolume.weight = this.chromaticAberrationIntensity.Value;
            }
        }

        public void FadeIn()
        {
            // Layer 0 at normalized time 0 restarts the clip from its beginning even if it is
            // already playing.
            this.fadeAnim.Play("fade_in", 0, 0f);
        }

        public void FadeOut()
        {
            this.fadeAnim.Play("fade_out", 0, 0f);
        }

        /// <summary>
        /// Does nothing when screenshake is disabled in the options. The camera shakes in x and y
        /// about its resting position, on unscaled time so it also shows while the game is paused.
        /// </summary>
        public void Shake(float intensity, float duration)
        {
            if (GameOptions.Options.screenshakeDisabled)
            {
                return;
            }
            Tween.Shake(base.transform, this.defaultLocalPosition, new Vector3(intensity, intensity, 0f), duration, 0f, Tween.LoopType.None, null, null, false);
        }

        public void StopShake()
        {
            // Cancels the tweens registered under this transform's id, including a running shake,
            // then snaps back so a cut-off shake leaves no offset.
            Tween.Cancel(base.transform.GetInstanceID());
            base.transform.localPosition = this.defaultLocalPosition;
        }

        public void SetFogEnabled(bool fogEnabled)
        {
            this.fog.SetActive(fogEnabled);
        }

        public void SetFogProfile(VolumetricFogProfile profile)
        {
            this.fogProfile = profile;
        }

        public void SetFogAlpha(float alpha)
        {
            this.fogAlpha.TweenTo(alpha, 0f);
        }

        public void TweenFogAlpha(float alpha, float duration)
        {
            this.fogAlpha.TweenTo(alpha, duration);
        }

        public void TweenBlur(float amount, float duration = 0f)
        {
            this.blurAmount.TweenTo(amount, duration);
        }

        public void TweenOilPainting(float intensity, float duration)
        {
            this.oilPaintingIntensity.TweenTo(intensity, duration);
        }

        public void SetChromaticAberrationEnabled(bool aberrationEnabled)
        {
            this.chromaticAberrationVolume.enabled = aberrationEnabled;
            if (aberrationEnabled)
            {
                this.chromaticAberrationIntensity.TweenTo(1f, 0f);
                // Enabling sets the intensity to full at once and drops any tween in progress, so
                // a re-enabled effect always starts at weight 1.
                this.chromaticAberrationVolume.weight = 1f;
            }
        }

        public void SetChromaticAberrationIntensity(float intensity, float duration)
        {
            this.chromaticAberrationIntensity.TweenTo(intensity, duration);
            // With duration 0 this already writes the target. With a positive duration, Value is
            // still the start value, and ManagedUpdate moves the weight from there.
            this.chromaticAberrationVolume.weight = this.chromaticAberrationIntensity.Value;
        }

        public void SetColorCorrectionEnabled(bool enabled)
        {
            this.colorCorrectionVolume.enabled = enabled;
        }

        /// <summary>
        /// Adds the layer to what the camera draws. Layers are never removed again.
        /// </summary>
        public void ShowLayer(string layerName)
        {
            Camera camera = base.GetComponent<Camera>();
            // ORs the layer's bit into the mask and leaves the other bits alone, so showing a
            // layer twice changes nothing.
            camera.cullingMask |= 1 << LayerMask.NameToLayer(layerName);
        }

        public void ShowUnderwater()
        {
            this.underwaterEffect.SetActive(true);
        }

        /// <summary>
        /// A value that moves linearly to a target over a duration, one Update at a time.
        /// </summary>
        private class TweenedValue
        {
            public float Value { get; private set; }

            private float start;

            private float target;

            private float duration;

            private float elapsed;

            private bool running;

            public void TweenTo(float target, float duration)
            {
                // Starting from the current Value lets a new tween take over midway without a
                // jump.
                this.start = this.Value;
                this.target = target;
                this.duration = duration;
                this.elapsed = 0f;
                // Zero or negative durations count as instant, which also keeps Update from
                // dividing by zero.
                this.running = duration > 0f;
                if (!this.running)
                {
                    this.Value = target;
                }
            }

            /// <summary>
            /// Returns whether the value moved.
            /// </summary>
            public bool Update(float deltaTime)
            {
                if (!this.running)
                {
                    return false;
                }
                this.elapsed += deltaTime;
                // Mathf.Lerp clamps the fraction at 1, so overshooting lands exactly on the
                // target: start 0, target 1, duration 0.5 and steps of 0.2 give 0.4, 0.8, then 1.
                this.Value = Mathf.Lerp(this.start, this.target, this.elapsed / this.duration);
                // The last step still returns true, so the caller applies the final value.
                this.running = this.elapsed < this.duration;
                return true;
            }
        }
    }
}
