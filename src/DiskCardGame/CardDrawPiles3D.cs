/*
 * Two-pile draw for the 3D table. The main deck comes from the save file's current deck and the
 * side deck from the subclass; the CardPile objects show the matching number of cards. ChooseDraw
 * opens the piles view and waits for the player to click a non-empty pile through
 * CursorSelectEnded delegates, then animates that pile and spawns the card. After the phase's last
 * draw, the piles get hint handlers instead. The piles count as exhausted only when both decks are
 * empty, and a DoubleDraw boon raises draws per phase to 2.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public abstract class CardDrawPiles3D : CardDrawPiles
	{
		protected abstract List<CardInfo> SideDeckData { get; }

		public static CardDrawPiles3D Instance
		{
			get
			{
				return Singleton<CardDrawPiles>.Instance as CardDrawPiles3D;
			}
		}

		public Deck SideDeck { get; private set; }

		public CardPile Pile
		{
			get
			{
				return this.pile;
			}
		}

		public CardPile SidePile
		{
			get
			{
				return this.sidePile;
			}
		}

		protected override List<CardInfo> DeckData
		{
			get
			{
				return SaveManager.SaveFile.CurrentDeck.Cards;
			}
		}

		protected override bool Exhausted
		{
			get
			{
				return this.Deck.CardsInDeck == 0 && this.SideDeck.CardsInDeck == 0;
			}
		}

		protected override int NumDrawPhaseDraws
		{
			get
			{
				if (!Singleton<BoonsHandler>.Instance.HasBoonOfType(BoonData.Type.DoubleDraw))
				{
					return 1;
				}
				return 2;
			}
		}

		public override IEnumerator Initialize()
		{
			// The side deck is spawned before base Initialize, which spawns the main deck and then
			// runs InitializePiles, which needs both deck counts.
			this.SideDeck = this.SpawnDeckObject(this.SideDeckData);
			yield return base.Initialize();
			yield break;
		}

		public override IEnumerator CleanUp()
		{
			yield return base.CleanUp();
			// Destroyed only after base cleanup has removed the pile visuals and the main deck.
			UnityEngine.Object.Destroy(this.SideDeck.gameObject);
			yield break;
		}

		/// <summary>
		/// The opening hand is one side-deck card, then up to 4 main-deck cards from GetFairHand.
		/// The side card and the non-null fixed cards are passed in as starting cards, and any
		/// chosen card no longer in the deck is skipped.
		/// </summary>
		public override IEnumerator DrawOpeningHand(List<CardInfo> fixedHand)
		{
			this.sidePile.Draw();
			yield return this.DrawFromSidePile();
			// Index 0 is taken as the side card just drawn, which holds when the hand was empty
			// beforehand.
			List<CardInfo> startingCards = new List<CardInfo>
			{
				Singleton<PlayerHand>.Instance.CardsInHand[0].Info
			};
			if (fixedHand != null)
			{
				startingCards.AddRange(fixedHand.FindAll((CardInfo x) => x != null));
			}
			List<CardInfo> fairHand = this.Deck.GetFairHand(4, false, startingCards);
			foreach (CardInfo cardInfo in fairHand)
			{
				if (this.Deck.HasCard(cardInfo))
				{
					this.pile.Draw();
					yield return this.DrawCardFromDeck(cardInfo, null);
				}
			}
			yield break;
		}

		public IEnumerator DrawFromSidePile()
		{
			CardInfo cardToDraw = this.SideDeck.Draw();
			yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(cardToDraw, new List<CardModificationInfo>(), this.drawFromPilesSpawnOffset, 0.15f, null);
			yield break;
		}

		protected override IEnumerator ChooseDraw(int numDrawnThisPhase)
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(this.viewMode, false);
			Singleton<ViewManager>.Instance.SwitchToView(this.pilesView, false, false);
			CardPile selectedPile = null;
			// Clears the hint handlers so that a click during the choice only records the selected
			// pile.
			this.ClearPileDelegates();
			if (this.Deck.CardsInDeck > 0)
			{
				this.pile.CanDrawFromPile = true;
				this.pile.CursorSelectEnded += delegate(MainInputInteractable i)
				{
					selectedPile = this.pile;
				};
			}
			if (this.SideDeck.CardsInDeck > 0)
			{
				this.sidePile.CanDrawFromPile = true;
				this.sidePile.CursorSelectEnded += delegate(MainInputInteractable i)
				{
					selectedPile = this.sidePile;
				};
			}
			// On the second draw of a DoubleDraw phase, the boon animation plays before waiting
			// for the click.
			if (numDrawnThisPhase == 1 && Singleton<BoonsHandler>.Instance.HasBoonOfType(BoonData.Type.DoubleDraw))
			{
				yield return Singleton<BoonsHandler>.Instance.PlayBoonAnimation(BoonData.Type.DoubleDraw);
			}
			// Blocks until a click sets selectedPile; an empty pile gets no handler, so it cannot
			// be chosen.
			yield return new WaitUntil(() => selectedPile != null);
			this.ClearPileDelegates();
			this.pile.CanDrawFromPile = this.sidePile.CanDrawFromPile = false;
			if (selectedPile == this.sidePile)
			{
				this.sidePile.Draw();
				yield return new WaitForSeconds(0.1f);
			}
			else if (!Singleton<BoonsHandler>.Instance.HasBoonOfType(BoonData.Type.TutorDraw))
			{
				this.pile.Draw();
				yield return new WaitForSeconds(0.1f);
			}
			// On the last draw of the phase, hint handlers and the board's default control mode
			// are restored before the card spawns.
			if (numDrawnThisPhase + 1 == this.NumDrawPhaseDraws)
			{
				this.AssignHintActionToPiles();
				Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
			}
			if (selectedPile == this.sidePile)
			{
				yield return this.DrawFromSidePile();
			}
			else if (Singleton<BoonsHandler>.Instance.HasBoonOfType(BoonData.Type.TutorDraw))
			{
				base.StartCoroutine(Singleton<BoonsHandler>.Instance.PlayBoonAnimation(BoonData.Type.TutorDraw));
				yield return this.Deck.Tutor();
			}
			else
			{
				yield return this.DrawCardFromDeck(null, null);
			}
			if (this.Exhausted)
			{
				// Removes the hint handlers just assigned once both decks are empty.
				this.ClearPileDelegates();
			}
			yield break;
		}

		protected override IEnumerator InitializePiles()
		{
			// The side pile spawns in parallel; the main pile starts 0.4 s later and is awaited.
			base.StartCoroutine(this.sidePile.SpawnCards(this.SideDeck.CardsInDeck, 0.5f));
			yield return new WaitForSeconds(0.4f);
			yield return this.pile.SpawnCards(this.Deck.CardsInDeck, 0.5f);
			yield return new WaitForSeconds(0.15f);
			this.AssignHintActionToPiles();
			yield break;
		}

		protected override IEnumerator CleanUpPiles()
		{
			base.StartCoroutine(this.sidePile.DestroyCards(0.5f));
			yield return this.pile.DestroyCards(0.5f);
			yield break;
		}

		private void ClearPileDelegates()
		{
			this.pile.CursorSelectEnded = null;
			this.sidePile.CursorSelectEnded = null;
		}

		private void AssignHintActionToPiles()
		{
			// The main pile gets a hint handler only while it has cards; the side pile always gets
			// one.
			if (this.Deck.CardsInDeck > 0)
			{
				this.pile.CursorSelectEnded += delegate(MainInputInteractable i)
				{
					HintsHandler.OnClickCardPilesDuringTurn();
				};
			}
			this.sidePile.CursorSelectEnded += delegate(MainInputInteractable i)
			{
				HintsHandler.OnClickCardPilesDuringTurn();
			};
		}

		[SerializeField]
		protected CardPile pile;

		[SerializeField]
		protected CardPile sidePile;

		[SerializeField]
		private View pilesView = View.CardPiles;

		[SerializeField]
		private ViewController.ControlMode viewMode = ViewController.ControlMode.CardGameChooseDraw;

		protected const int NUM_CARDS_IN_SIDEDECK = 10;
	}
}
