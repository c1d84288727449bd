/*
 * Abstract base for the player's draw phase. Initialize spawns a Deck object from DeckData, seeded
 * from the save file, and then sets up the piles; CleanUp tears down the piles before destroying
 * the deck. DrawPhaseSequence asks the subclass's ChooseDraw for up to NumDrawPhaseDraws cards,
 * or, once the piles are exhausted, runs the exhausted sequence. Each exhausted turn that sequence
 * places a Starvation card that grows with turnsSinceExhausted, or, against the Leshy boss on its
 * last life, strengthens a giant on the board.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class CardDrawPiles : Singleton<CardDrawPiles>
	{
		protected abstract List<CardInfo> DeckData { get; }

		protected abstract bool Exhausted { get; }

		protected abstract IEnumerator ChooseDraw(int numDrawnThisPhase);

		public Deck Deck { get; private set; }

		protected virtual int NumDrawPhaseDraws
		{
			get
			{
				return 1;
			}
		}

		public virtual IEnumerator Initialize()
		{
			this.Deck = this.SpawnDeckObject(this.DeckData);
			yield return this.InitializePiles();
			yield break;
		}

		public virtual IEnumerator CleanUp()
		{
			yield return this.CleanUpPiles();
			if (this.Deck != null)
			{
				UnityEngine.Object.Destroy(this.Deck.gameObject);
			}
			yield break;
		}

		public IEnumerator DrawPhaseSequence()
		{
			if (!this.Exhausted)
			{
				for (int i = 0; i < this.NumDrawPhaseDraws; i++)
				{
					// Checked again before each draw, because an earlier draw in the same phase
					// may empty the piles.
					if (!this.Exhausted)
					{
						yield return this.ChooseDraw(i);
					}
				}
			}
			else
			{
				yield return this.ExhaustedSequence();
			}
			yield break;
		}

		/// <summary>
		/// A specific card is drawn by identity, otherwise the next card. When the deck yields null
		/// nothing is spawned and the callback is never invoked.
		/// </summary>
		public IEnumerator DrawCardFromDeck(CardInfo specificCard = null, Action<PlayableCard> cardAssignedCallback = null)
		{
			CardInfo toDraw;
			if (specificCard != null)
			{
				toDraw = this.Deck.Draw(specificCard);
			}
			else
			{
				toDraw = this.Deck.Draw();
			}
			if (toDraw != null)
			{
				yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(toDraw, new List<CardModificationInfo>(), this.drawFromPilesSpawnOffset, 0.15f, cardAssignedCallback);
			}
			yield break;
		}

		public virtual IEnumerator DrawOpeningHand(List<CardInfo> fixedHand)
		{
			yield break;
		}

		protected virtual IEnumerator InitializePiles()
		{
			yield break;
		}

		protected virtual IEnumerator CleanUpPiles()
		{
			yield break;
		}

		protected virtual IEnumerator PlayExhaustedDialogue()
		{
			yield break;
		}

		protected Deck SpawnDeckObject(List<CardInfo> cardList)
		{
			GameObject deckObject = UnityEngine.Object.Instantiate<GameObject>(ResourceBank.Get<GameObject>("Prefabs/CardBattle/Deck"));
			deckObject.GetComponent<Deck>().Initialize(cardList, SaveManager.SaveFile.GetCurrentRandomSeed());
			return deckObject.GetComponent<Deck>();
		}

		private IEnumerator ExhaustedSequence()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.CardPiles, false, true);
			yield return new WaitForSeconds(1f);
			// Special case for the Leshy boss on its final life: no Starvation card; instead a
			// giant opponent card, if present, gets a temporary mod each exhausted turn.
			if (Singleton<TurnManager>.Instance.Opponent is LeshyBossOpponent && Singleton<TurnManager>.Instance.Opponent.NumLives == 1)
			{
				CardSlot giantSlot = Singleton<BoardManager>.Instance.GetSlots(false).Find((CardSlot x) => x.Card != null && x.Card.Info.HasTrait(Trait.Giant));
				if (giantSlot != null)
				{
					if (this.turnsSinceExhausted == 0)
					{
						// Dialogue plays only on the first exhausted turn.
						yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("Part1CardsExhaustedMoon", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					}
					Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, true);
					yield return new WaitForSeconds(0.25f);
					giantSlot.Card.AddTemporaryMod(new CardModificationInfo(1, 0));
					giantSlot.Card.Anim.StrongNegationEffect();
					yield return new WaitForSeconds(1f);
				}
			}
			else
			{
				if (this.turnsSinceExhausted == 0)
				{
					yield return this.PlayExhaustedDialogue();
				}
				Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
				yield return new WaitForSeconds(0.1f);
				// Takes the first empty opponent slot. If every slot is full, a random opponent
				// card is killed to make room; Random.Range excludes its upper bound, so the index
				// stays valid.
				CardSlot starvationSlot = Singleton<BoardManager>.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card == null);
				if (starvationSlot == null)
				{
					CardSlot slotToClear = Singleton<BoardManager>.Instance.OpponentSlotsCopy[UnityEngine.Random.Range(0, Singleton<BoardManager>.Instance.OpponentSlotsCopy.Count)];
					yield return slotToClear.Card.Die(false, null, true);
					yield return new WaitForSeconds(0.25f);
					starvationSlot = slotToClear;
				}
				CardInfo starvationCard = CardLoader.GetCardByName("Starvation");
				// Both values equal the exhausted-turn count: turn 0 gives (0, 0), from 4 on
				// Flying is added, and from 8 on a damage sequence also runs before each
				// placement.
				CardModificationInfo starvationMod = new CardModificationInfo(this.turnsSinceExhausted, this.turnsSinceExhausted);
				if (this.turnsSinceExhausted >= 4)
				{
					starvationMod.abilities.Add(Ability.Flying);
				}
				if (this.turnsSinceExhausted >= 8)
				{
					yield return Singleton<LifeManager>.Instance.ShowDamageSequence(1, 1, true, 0.125f, null, 0f);
				}
				starvationCard.Mods.Add(starvationMod);
				yield return Singleton<BoardManager>.Instance.CreateCardInSlot(starvationCard, starvationSlot, 0.1f, false);
			}
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			// Incremented in both branches, so the dialogue and the scaling advance each exhausted
			// turn.
			this.turnsSinceExhausted++;
			yield break;
		}

		[SerializeField]
		protected Vector2 drawFromPilesSpawnOffset;

		/// <summary>
		/// Counts the exhausted sequences run; the shown code only increments it.
		/// </summary>
		private int turnsSinceExhausted;
	}
}
