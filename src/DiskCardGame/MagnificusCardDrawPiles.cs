/*
 * Runs the draw piles for a fixed two-phase deck. Awake loads the first main and side lists and
 * wires the hover handlers, and SwitchDeckPhase swaps both lists for the second phase's cards and
 * refills both piles. After each draw choice, the camera moves to the wizard battle slots and any
 * emptied pile is restocked from the current lists after a short delay. Hovering a pile during the
 * player's draw phase swings its latch open and lights its icon. Leaving the pile closes the latch
 * and restores the colour saved in Awake.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class MagnificusCardDrawPiles : CardDrawPiles3D
	{
		[Header("Duel Disk")]
		[SerializeField]
		[ColorUsage(true, true)]
		private Color pileIconLitColor;

		[SerializeField]
		private Renderer mainPileLitRenderer;

		[SerializeField]
		private List<Renderer> sidePileLitRenderers;

		[SerializeField]
		private Transform mainPileLatch;

		[SerializeField]
		private Transform sidePileLatch;

		private Color pileIconDefaultColor;

		private List<CardInfo> deckList;

		private List<CardInfo> sideDeckList;

		protected override List<CardInfo> DeckData => deckList;

		protected override List<CardInfo> SideDeckData => sideDeckList;

		private void Awake()
		{
			// First phase: nine main-deck cards, and ten side-deck cards split into five ruby and
			// five emerald.
			deckList = new List<CardInfo>
			{
				CardLoader.GetCardByName("JuniorSage"),
				CardLoader.GetCardByName("JuniorSage"),
				CardLoader.GetCardByName("JuniorSage"),
				CardLoader.GetCardByName("JuniorSage"),
				CardLoader.GetCardByName("OrangeMage"),
				CardLoader.GetCardByName("OrangeMage"),
				CardLoader.GetCardByName("RubyGolem"),
				CardLoader.GetCardByName("RubyGolem"),
				CardLoader.GetCardByName("PracticeMage")
			};
			sideDeckList = new List<CardInfo>
			{
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxEmerald"),
				CardLoader.GetCardByName("MoxEmerald"),
				CardLoader.GetCardByName("MoxEmerald"),
				CardLoader.GetCardByName("MoxEmerald"),
				CardLoader.GetCardByName("MoxEmerald")
			};
			// += keeps any handlers already attached to the piles' cursor events.
			pile.CursorEntered += delegate
			{
				OnPileCursorEnter(mainPile: true);
			};
			pile.CursorExited += delegate
			{
				OnPileCursorExit(mainPile: true);
			};
			sidePile.CursorEntered += delegate
			{
				OnPileCursorEnter(mainPile: false);
			};
			sidePile.CursorExited += delegate
			{
				OnPileCursorExit(mainPile: false);
			};
			// The main pile's starting emission colour is kept as the unlit colour that both piles
			// return to on hover exit.
			pileIconDefaultColor = mainPileLitRenderer.material.GetColor("_EmissionColor");
		}

		public void SwitchDeckPhase()
		{
			// Second phase: nine main cards, and ten side cards of four ruby and six sapphire. The
			// refills below replace whatever is left in both piles.
			deckList = new List<CardInfo>
			{
				CardLoader.GetCardByName("GemFiend"),
				CardLoader.GetCardByName("GemFiend"),
				CardLoader.GetCardByName("BlueMage"),
				CardLoader.GetCardByName("BlueMage"),
				CardLoader.GetCardByName("BlueMage"),
				CardLoader.GetCardByName("OrangeMage"),
				CardLoader.GetCardByName("OrangeMage"),
				CardLoader.GetCardByName("RubyGolem"),
				CardLoader.GetCardByName("RubyGolem")
			};
			sideDeckList = new List<CardInfo>
			{
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxRuby"),
				CardLoader.GetCardByName("MoxSapphire"),
				CardLoader.GetCardByName("MoxSapphire"),
				CardLoader.GetCardByName("MoxSapphire"),
				CardLoader.GetCardByName("MoxSapphire"),
				CardLoader.GetCardByName("MoxSapphire"),
				CardLoader.GetCardByName("MoxSapphire")
			};
			RefillDeck();
			RefillSideDeck();
		}

		protected override IEnumerator ChooseDraw(int numDrawnThisPhase)
		{
			yield return base.ChooseDraw(numDrawnThisPhase);
			Singleton<ViewManager>.Instance.SwitchToView(View.WizardBattleSlots, immediate: false, lockAfter: false);
			// Refills run 0.1 s later through a delayed callback rather than inside this
			// coroutine.
			if (Deck.CardsInDeck == 0)
			{
				CustomCoroutine.WaitThenExecute(0.1f, RefillDeck);
			}
			if (SideDeck.CardsInDeck == 0)
			{
				CustomCoroutine.WaitThenExecute(0.1f, RefillSideDeck);
			}
		}

		private void RefillDeck()
		{
			// The visual cards are destroyed and recreated, and the deck data is cleared before
			// the current list is added, so a refill replaces the pile's contents rather than
			// appending to them.
			pile.DestroyCardsImmediate();
			pile.SetEnabled(enabled: true);
			Deck.ClearCards();
			pile.CreateCards(10, 15f);
			foreach (CardInfo deckDatum in DeckData)
			{
				Deck.AddCard(deckDatum);
			}
		}

		private void RefillSideDeck()
		{
			sidePile.DestroyCardsImmediate();
			sidePile.SetEnabled(enabled: true);
			SideDeck.ClearCards();
			sidePile.CreateCards(10, 15f);
			foreach (CardInfo sideDeckDatum in SideDeckData)
			{
				SideDeck.AddCard(sideDeckDatum);
			}
		}

		private void OnPileCursorEnter(bool mainPile)
		{
			// Effects show only during the player's draw phase; at any other time, entering a pile
			// acts like leaving it.
			ShowPileHoveringEffects(Singleton<TurnManager>.Instance.IsPlayerDrawPhase, mainPile);
		}

		private void OnPileCursorExit(bool mainPile)
		{
			ShowPileHoveringEffects(effectsShown: false, mainPile);
		}

		private void ShowPileHoveringEffects(bool effectsShown, bool mainPile)
		{
			if (effectsShown)
			{
				Tween.LocalRotation(mainPile ? mainPileLatch : sidePileLatch, new Vector3(0f, -35f, 0f), 0.15f, 0f, Tween.EaseSpring);
			}
			else
			{
				Tween.LocalRotation(mainPile ? mainPileLatch : sidePileLatch, new Vector3(0f, 0f, 0f), 0.1f, 0f, Tween.EaseIn);
			}
			// The main pile has one lit renderer, while the side pile can have several, each
			// tweened to the same colour.
			if (mainPile)
			{
				Tween.ShaderColor(mainPileLitRenderer.material, "_EmissionColor", effectsShown ? pileIconLitColor : pileIconDefaultColor, 0.1f, 0f, Tween.EaseInOut);
				return;
			}
			foreach (Renderer sidePileLitRenderer in sidePileLitRenderers)
			{
				Tween.ShaderColor(sidePileLitRenderer.material, "_EmissionColor", effectsShown ? pileIconLitColor : pileIconDefaultColor, 0.1f, 0f, Tween.EaseInOut);
			}
		}
	}
}
