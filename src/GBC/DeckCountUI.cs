/*
 * Shows the number of cards left in the battle draw deck each frame. It flickers whenever that
 * number changes outside the setup phase and tints every child sprite bright red once fewer than
 * three remain. Until a draw deck has existed, it shows the saved deck size instead.
 */
using DiskCardGame;
using System;
using UnityEngine;

namespace GBC
{
	public class DeckCountUI : ManagedBehaviour
	{
		public override void ManagedUpdate()
		{
			if (Singleton<CardDrawPiles>.Instance.Deck != null)
			{
				this.count.DisplayValue(Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck);
				this.deckInitialized = true;
				// Compared with the previous frame's count, so each draw or return flickers once.
				if (Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck != this.lastFrameCardsInDeck && !Singleton<TurnManager>.Instance.IsSetupPhase)
				{
					this.Flicker();
					if (Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck < 3)
					{
						this.ShowLowOnCards();
					}
				}
				this.lastFrameCardsInDeck = Singleton<CardDrawPiles>.Instance.Deck.CardsInDeck;
				return;
			}
			// After a draw deck has been seen once, the display keeps its last value when the deck
			// goes away.
			if (!this.deckInitialized)
			{
				this.count.DisplayValue(SaveData.Data.deck.Cards.Count);
			}
		}

		private void Flicker()
		{
			CustomCoroutine.FlickerSequence(delegate
			{
				this.SetElementsShown(true);
			}, delegate
			{
				this.SetElementsShown(false);
			}, true, true, 0.075f, 2, null);
		}

		private void ShowLowOnCards()
		{
			foreach (SpriteRenderer spriteRenderer in base.GetComponentsInChildren<SpriteRenderer>())
			{
				spriteRenderer.color = GameColors.Instance.brightRed;
			}
		}

		private void SetElementsShown(bool shown)
		{
			this.sprite.enabled = shown;
			this.count.gameObject.SetActive(shown);
		}
		

		[SerializeField]
		private PixelNumeral count;

		[SerializeField]
		private SpriteRenderer sprite;

		private bool deckInitialized;

		private int lastFrameCardsInDeck;
	}
}
