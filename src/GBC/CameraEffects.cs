/*
 * Plays screen fades, transitions, shakes and flashes for the camera object. Most fades and
 * flashes go through one Animator, fadeAnim, whose SpriteRenderer colour is swapped for white
 * effects and then restored to transparent near-black. Each transition pair works the same way:
 * the "Out" coroutine activates a prefab animator and waits a fixed time, and the "In" coroutine
 * fades back in. Callers should yield on these coroutines so the next step starts after the wait.
 */
using System.Collections;
using DiskCardGame;
using Pixelplacement;
using UnityEngine;

namespace GBC
{
	public class CameraEffects : Singleton<CameraEffects>
	{
		public ScreenEffectsLayer EffectsLayer
		{
			get
			{
				// Looked up on every access instead of being cached.
				return base.GetComponent<ScreenEffectsLayer>();
			}
		}

		private void Start()
		{
			// On by default, so a scene opens with a fade in unless the inspector turns it off.
			if (this.fadeInOnStart)
			{
                this.FadeIn();
			}
		}

		public void SetFadeSpeed(float speed)
		{
            this.fadeAnim.speed = speed;
		}

		public void FadeIn()
		{
            // Restarts the state at normalized time 0 on layer 0, so a fade already playing is cut
            // off rather than resumed.
            this.fadeAnim.Play("fade_in", 0, 0f);
		}

		public void FadeOut()
		{
            this.fadeAnim.Play("fade_out", 0, 0f);
		}

		public void CardTransitionIn()
		{
            this.cardsTransition.TransitionIn();
		}

		public IEnumerator CardTransitionOut()
		{
			yield return this.cardsTransition.TransitionOutSequence();
			yield break;
		}

		public IEnumerator NPCTransitionIn(Sprite cardSprite)
		{
			yield return this.npcTransition.TransitionIn(cardSprite);
			yield break;
		}

		public IEnumerator NPCTransitionOut(Sprite cardSprite, Vector3 cardPosition)
		{
			yield return this.npcTransition.TransitionOut(cardSprite, cardPosition);
			yield break;
		}

		/// <summary>
		/// The quill animator is only switched on here. The 1.5 second wait stands in for the
		/// animation's length and must be kept in step with it.
		/// </summary>
		public IEnumerator QuillTransitionOut()
		{
            this.quillTransition.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.5f);
			yield break;
		}

		public IEnumerator QuillTransitionIn()
		{
			this.FadeIn();
			yield return new WaitForSeconds(0.75f);
			yield break;
		}

		public IEnumerator CameraTransitionOut()
		{
            this.cameraTransition.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.35f);
			yield break;
		}

		public IEnumerator CameraTransitionIn()
		{
			// Camera, scanner and brush returns fade in over near-white, then put the transparent
			// near-black colour back once the 0.75 second wait has passed.
			this.SetFadeColor(GameColors.Instance.nearWhite);
			this.FadeIn();
			yield return new WaitForSeconds(0.75f);
            this.ResetFadeColor();
			yield break;
		}

		public IEnumerator ScannerTransitionOut()
		{
            this.scannerTransition.gameObject.SetActive(true);
			yield return new WaitForSeconds(1.85f);
			yield break;
		}

		public IEnumerator ScannerTransitionIn()
		{
			this.SetFadeColor(GameColors.Instance.nearWhite);
			this.FadeIn();
			yield return new WaitForSeconds(0.75f);
            this.ResetFadeColor();
			yield break;
		}

		public IEnumerator BrushTransitionOut()
		{
            this.brushTransition.gameObject.SetActive(true);
			yield return new WaitForSeconds(3f);
			yield break;
		}

		public IEnumerator BrushTransitionIn()
		{
			this.SetFadeColor(GameColors.Instance.nearWhite);
			this.FadeIn();
			yield return new WaitForSeconds(0.75f);
            this.ResetFadeColor();
		}

		public void Shake(float intensity, float duration)
		{
			// The shake is skipped entirely when the player has disabled screenshake in the
			// options.
			if (GameOptions.Options.screenshakeDisabled)
			{
				return;
			}

            // Shakes around the origin on x and y by the given intensity and keeps the current z.
            Tween.Shake(base.transform, new Vector3(0f, 0f, base.transform.position.z), new Vector3(intensity, intensity, 0f), duration, 0f, Tween.LoopType.None, null, null, false);
		}
		public void StopShake()
		{
            // Cancels the tweens registered under this transform's instance id, which includes a
            // running Shake.
            Tween.Cancel(base.transform.GetInstanceID());
		}

		public void SetFadeColor(Color c)
		{
			SpriteRenderer effectLayer = this.fadeAnim.GetComponent<SpriteRenderer>();
			effectLayer.color = c;
		}

		public void Flash(float duration)
		{
			base.StartCoroutine(this.FlashSequence(duration));
		}

		private IEnumerator FlashSequence(float duration)
		{
            this.SetFadeColor(GameColors.Instance.nearWhite);
            // Animator speed is the reciprocal of the duration. For example, a duration of 0.5
            // gives speed 2. The whole flash takes twice the duration: one to go white and one to
            // clear.
            this.fadeAnim.speed = 1 / duration;
            this.FadeOut();
			yield return new WaitForSeconds(duration);
            this.FadeIn();
			yield return new WaitForSeconds(duration);
            this.ResetFadeColor();
            // Speed goes back to 1 so later fades run at normal pace. A SetFadeSpeed call made
            // before the flash is lost.
            this.fadeAnim.speed = 1f;
			yield break;
		}

		private void ResetFadeColor()
		{
			Color currentColor = GameColors.Instance.nearBlack;
			// The near-black colour with alpha 0 leaves the fade layer fully see-through until the
			// next fade animation drives it.
			Color fadeColor = new Color(currentColor.r, currentColor.g, currentColor.b, 0f);
            this.SetFadeColor(fadeColor);
		}

		[SerializeField]
		private Animator fadeAnim;

		[SerializeField]
		private CardFlipTransition cardsTransition;

		[SerializeField]
		private NPCCardTransition npcTransition;

		[SerializeField]
		private Animator quillTransition;

		[SerializeField]
		private Animator cameraTransition;

		[SerializeField]
		private Animator brushTransition;

		[SerializeField]
		private Animator scannerTransition;

		[SerializeField]
		private bool fadeInOnStart = true;

		public enum Transition
		{
			Fade,
			NPCCard,
			Quill,
			Paintbrush,
			Camera,
			Scanner
		}
	}
}
