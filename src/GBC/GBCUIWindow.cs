/*
 * Base for pop-up windows. Show lowers looping audio, blocks pausing and player movement, enables
 * the exit button and calls OnShow. The exit button or Cancel, Menu or AltMenu runs HideSequence:
 * it shakes, calls OnHideStart, waits, runs HideEndingSequence, then restores movement and
 * pausing, calls OnHideEnd, clears Active and raises Closed. Subclasses customize through those
 * four virtual hooks and AdjustAudioVolume.
 */
using DiskCardGame;
using System;
using System.Collections;
using UnityEngine;
using Pixelplacement;

namespace GBC
{
	public class GBCUIWindow : ManagedBehaviour
	{
		public bool Active { get; protected set; }
		
		protected bool Hiding { get; private set; }
		
		protected virtual bool AdjustAudioVolume { get { return true; } }
		
		protected virtual void Awake()
		{
			this.exitButton.CursorSelectStarted += delegate (MainInputInteractable i)
			{
				this.OnExitButtonPressed();
			};
		}

		public override void ManagedLateUpdate()
		{
			// Keyboard closing only works while the exit button component is active and enabled.
			if (InputButtons.GetButtonDown(Button.Cancel) || InputButtons.GetButtonDown(Button.Menu) || InputButtons.GetButtonDown(Button.AltMenu))
			{
				if (this.exitButton.isActiveAndEnabled)
				{
					base.StartCoroutine(this.HideSequence());
				}
			}
		}

		public void Show()
		{
			// Calling Show while already active does nothing.
			if (this.Active)
			{
				return;
			}
			if (this.AdjustAudioVolume)
			{
				AudioController.Instance.SetLoopVolume(0.35f, 0.5f, 0, true);
			}
			MenuController.PlayMenuCrunchSound(true);
			this.Active = true;
			this.ShakeAll();
			PauseMenu.pausingDisabled = true;
			Singleton<PlayerMovementController>.Instance.SetEnabled(false);
			this.exitButton.SetEnabled(true);
			this.exitButton.GetComponent<AnimatingSprite>().StopImmediate();
			// If Select is still held, cursor interaction stays off until release, so the press
			// that opened or closed the window can't click something else.
			base.StartCoroutine(this.DisableInteractionUntilCursorUp());
			this.OnShow();
		}

		public void ShakeAll()
		{
			if (!GameOptions.Options.screenshakeDisabled)
			{
				Tween.Shake(base.transform, Vector3.zero, Vector2.one * 0.012f, 0.25f, 0f, Tween.LoopType.None, null, null, true);
			}
		}

		public Action Closed;

		[SerializeField]
		protected MainInputInteractable exitButton;

		/// <summary>
		/// Runs the same start and end steps without the shake, delay or HideEndingSequence, and
		/// doesn't check Hiding.
		/// </summary>
		protected void HideImmediate()
		{
			this.StartHide();
			this.EndHide();
		}

		protected IEnumerator HideSequence()
		{
			// Hiding blocks re-entry, so a second close request during the animation is ignored.
			if (!this.Hiding)
			{
				this.Hiding = true;
				this.ShakeAll();
				this.StartHide();
				yield return new WaitForSeconds(0.15f);
				yield return this.HideEndingSequence();
				this.EndHide();
				this.Hiding = false;
				yield break;
			}
			yield break;
		}

		private void StartHide()
		{
			if (this.AdjustAudioVolume)
			{
				AudioController.Instance.SetLoopVolume(0.55f, 0.5f, 0, true);
			}

			AudioController.Instance.PlaySound2D("crunch_blip", MixerGroup.None, 0.6f, 0f, new AudioParams.Pitch(0.8f),
				new AudioParams.Repetition(0.1f, "menucrunch"), null, null);
			this.exitButton.SetEnabled(false);
			this.OnHideStart();
		}

		private void EndHide()
		{
			Singleton<PlayerMovementController>.Instance.SetEnabled(true);
			PauseMenu.pausingDisabled = false;
			this.OnHideEnd();
			this.Active = false;
			Action closed = this.Closed;
			if (closed != null)
			{
				closed();
			}
			// Also guards against a held Select after closing.
			base.StartCoroutine(this.DisableInteractionUntilCursorUp());
		}

		protected virtual void OnShow()
		{
		}

		protected virtual void OnHideStart()
		{
		}

		protected virtual IEnumerator HideEndingSequence()
		{
			yield break;
		}

		protected virtual void OnHideEnd()
		{
		}

		private void OnExitButtonPressed()
		{
			this.exitButton.GetComponent<AnimatingSprite>().StartFromBeginning();
			base.StartCoroutine(this.HideSequence());
		}

		private IEnumerator DisableInteractionUntilCursorUp()
		{
			if (InputButtons.GetButton(Button.Select))
			{
				Singleton<InteractionCursor>.Instance.InteractionDisabled = true;
				yield return new WaitUntil(() => !InputButtons.GetButton(Button.Select));
				Singleton<InteractionCursor>.Instance.InteractionDisabled = false;
			}
			yield break;
		}
	}
}
