/*
 * Offers a one-use mulligan button in battle once the clover story event is completed; otherwise
 * it deactivates itself at start. It waits 10 units to the left until a setup phase has begun and
 * ended, then slides in and enables the button. It slides away when pressed, when it's no longer
 * the player's turn, or when the hand holds fewer than four cards.
 */
using DiskCardGame;
using Pixelplacement;
using System;
using System.Collections;
using UnityEngine;

namespace GBC
{
	public class GBCCloverButton : ManagedBehaviour
	{
		private void Start()
		{
			this.button.OnButtonDown += ((GenericUIButton b) => this.OnButtonPressed());
			if (StoryEventsData.EventCompleted(StoryEvent.GBCCloverFound))
			{
				base.StartCoroutine(this.WaitThenEnableThenDisable());
				return;
			}
			base.gameObject.SetActive(false);
		}

		private IEnumerator WaitThenEnableThenDisable()
		{
			this.button.SetEnabled(false);
			Vector3 originalPos = base.transform.localPosition;
			base.transform.localPosition = originalPos + Vector3.left * 10f;
			// Waiting for setup to start and then finish means the button only arrives after a
			// full setup phase.
			yield return new WaitUntil(() => Singleton<TurnManager>.Instance.IsSetupPhase);
			yield return new WaitUntil(() => !Singleton<TurnManager>.Instance.IsSetupPhase);
			Tween.LocalPosition(base.transform, originalPos, 1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate()
			{
				this.button.SetEnabled(true);
			}, true);
			yield return new WaitUntil(() => !Singleton<TurnManager>.Instance.IsPlayerTurn || Singleton<PlayerHand>.Instance.CardsInHand.Count < 4);
			this.Hide();
			yield break;
		}

		private void OnButtonPressed()
		{
			this.button.SetEnabled(false);
			AudioController.Instance.PlaySound2D("crushBlip6", MixerGroup.GBCSFX, 0.75f, 0f, null, null, null, null, false);
			AudioController.Instance.PlaySound2D("chipDelay_3", MixerGroup.GBCSFX, 1f, 0f, null, null, null, null, false);
			// Runs on CustomCoroutine's instance so the mulligan keeps going after Hide
			// deactivates this object.
			CustomCoroutine.Instance.StartCoroutine((Singleton<CardDrawPiles>.Instance as PixelCardDrawPiles).MulliganHand());
			this.Hide();
		}

		private void Hide()
		{
			Tween.LocalPosition(base.transform, base.transform.localPosition + Vector3.left * 10f, 1f, 0.1f, Tween.EaseIn, Tween.LoopType.None, null, delegate()
			{
				base.gameObject.SetActive(false);
			}, true);
		}

		[SerializeField]
		private GenericUIButton button;
	}
}
