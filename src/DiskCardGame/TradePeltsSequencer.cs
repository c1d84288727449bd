/*
 * Runs a trading visit. After the intro, it goes through each pelt type the deck holds, lays out
 * up to a fixed number of those pelts along with a set of offered cards, and lets the player swap
 * one pelt for one offer until the pelts on the table run out. Each swap removes a pelt from the
 * run's deck and adds the chosen card. tradeCards and peltCards hold what is on the table for the
 * current tier and are cleared at the start of each tier. A deck with no pelts gets a currency
 * payout instead, and the visit ends by returning to the map.
 */
using Pixelplacement;
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DiskCardGame
{
	public class TradePeltsSequencer : CardChoicesSequencer
	{
		private bool FinalRegion
		{
			get
			{
				// In the final region the mask, the per-tier dialogue and the outro are all
				// skipped.
				return RunState.Run.regionTier == 3;
			}
		}

		public IEnumerator TradePelts(TradePeltsNodeData nodeData)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.25f);
			this.tradeCrates.SetActive(true);
			yield return new WaitForSeconds(0.5f);
			if (this.FinalRegion)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TraderFinalZoneIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else
			{
				if (!ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts))
				{
					yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialTradePeltsIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				}
				LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Trader, true);
				yield return new WaitForSeconds(1.25f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TraderIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			yield return new WaitForSeconds(0.5f);
			// Tiers come back in ascending index order, so pelt types are traded from the lowest
			// tier upward, with one table layout each.
			List<int> tradingTiers = this.GetTradingTiers();
			bool hasPelts = tradingTiers.Count > 0;
			if (hasPelts)
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.TradingTopDown, false, true);
				yield return new WaitForSeconds(0.15f);
				// One pile card is spawned per deck card, and chosen trade cards are later moved
				// onto this pile.
				yield return this.deckPile.SpawnCards(RunState.DeckList.Count, 0.75f);
				bool tutorialDialogueShown = false;
				foreach (int tier in tradingTiers)
				{
					this.tradeCards.Clear();
					this.peltCards.Clear();
					yield return new WaitForSeconds(0.15f);
					yield return this.CreatePeltCards(tier);
					// A pelt carrying a duplicate-merge mod swaps in the merged dialogue and gives
					// every offer of this tier a duplicate mod as well.
					bool hasMergedPelt = this.peltCards.Exists((SelectableCard x) => x.Info.Mods.Exists((CardModificationInfo m) => m.fromDuplicateMerge));
					if (!this.FinalRegion)
					{
						string dialogueId = "TraderPelts" + this.GetTierName(tier);
						if (hasMergedPelt)
						{
							dialogueId = "TraderPeltsMerged";
						}
						yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(dialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
					}
					yield return new WaitForSeconds(0.15f);
					yield return this.CreateTradeCards(this.GetTradeCardInfos(tier, hasMergedPelt), CARDS_PER_ROW, tier == RARE_CARD_TIER);
					Singleton<TableRuleBook>.Instance.SetOnBoard(true);
					// The flag limits the tutorial line to the first tier of a visit, and the
					// learned check stops it for good once a visit reaches the point where the
					// mechanic is marked learned.
					if (!tutorialDialogueShown && !ProgressionData.LearnedMechanic(MechanicsConcept.TradingPelts))
					{
						tutorialDialogueShown = true;
						yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialTradePeltsCards", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
						yield return new WaitForSeconds(0.25f);
					}
					foreach (SelectableCard card in this.tradeCards)
					{
						card.SetEnabled(true);
						card.SetInteractionEnabled(true);
						card.CursorSelectStarted += delegate (MainInputInteractable c)
						{
							this.OnCardSelected(c as SelectableCard);
						};
					}
					yield return new WaitForSeconds(0.25f);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
					this.EnableViewDeck(ViewController.ControlMode.TradePelts, base.transform.position);
					// Trading ends only when OnCardSelected has used up every pelt on the table.
					yield return new WaitUntil(() => this.peltCards.Count == 0);
					Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
					this.DisableViewDeck();
					yield return new WaitForSeconds(0.15f);
					// Chosen cards were already taken out of tradeCards, so only the unchosen
					// offers are disabled and swept away.
					foreach (SelectableCard tradeCard in this.tradeCards)
					{
						tradeCard.SetEnabled(false);
					}
					yield return this.CleanupTradeCards(this.tradeCards);
					yield return new WaitForSeconds(0.1f);
				}
				yield return this.deckPile.DestroyCards(0.5f);
			}
			else
			{
				yield return this.NoPeltsSequence();
			}
			Singleton<TableRuleBook>.Instance.SetOnBoard(false);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			if (hasPelts && !this.FinalRegion)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TraderOutro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			if (!this.FinalRegion)
			{
				yield return LeshyAnimationController.Instance.TakeOffMask();
			}
			yield return new WaitForSeconds(0.25f);
			this.tradeCrates.GetComponentInChildren<Animator>().Play("exit", 0, 0f);
			CustomCoroutine.WaitThenExecute(0.5f, delegate ()
			{
				this.tradeCrates.SetActive(false);
			}, false);
			// This is set only after all tiers are done, so the tutorial dialogue keeps showing
			// until a visit gets this far.
			ProgressionData.SetMechanicLearned(MechanicsConcept.TradingPelts);
			yield return new WaitForSeconds(1f);
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		private void OnCardSelected(SelectableCard card)
		{
			// One pelt pays for one card: with 3 pelts laid out, a fourth click finds the list
			// empty and takes nothing.
			if (this.peltCards.Count > 0)
			{
				this.RemoveLastPelt();
				card.SetEnabled(false);
				this.tradeCards.Remove(card);
				// The card's data goes into the run's deck at once, while its object is tweened
				// onto the pile.
				this.deckPile.MoveCardToPile(card, true, 0f, 0.7f);
				this.deckPile.AddToPile(card.transform);
				RunState.Run.playerDeck.AddCard(card.Info);
			}
		}

		private void RemoveLastPelt()
		{
			// Pelts are spent from the end of the list, so the last one laid out goes first.
			SelectableCard selectableCard = this.peltCards[this.peltCards.Count - 1];
			Tween.Position(selectableCard.transform, selectableCard.transform.position + Vector3.forward * 5.5f, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			// The 0.3 second delay lets the 0.15 second slide finish before the object is
			// destroyed.
			UnityEngine.Object.Destroy(selectableCard.gameObject, 0.3f);
			this.peltCards.Remove(selectableCard);
			RunState.Run.playerDeck.RemoveCard(selectableCard.Info);
		}

		private IEnumerator NoPeltsSequence()
		{
			yield return new WaitForSeconds(1f);
			if (!this.FinalRegion)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TraderNoPelts1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			// The bowl animation plays before the currency is actually added to the run.
			yield return Singleton<CurrencyBowl>.Instance.ShowGain(NO_PELTS_CURRENCY, false, true);
			RunState.Run.currency += NO_PELTS_CURRENCY;
			yield return new WaitForSeconds(0.2f);
			if (!this.FinalRegion)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TraderNoPelts2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			yield break;
		}

		private IEnumerator CreatePeltCards(int tier)
		{
			// Pelts are matched by card name against this tier's entry in CardLoader.PeltNames.
			List<CardInfo> cardInfos = RunState.DeckList.FindAll((CardInfo x) => x.name == CardLoader.PeltNames[tier]);
			// This caps the layout. A normal tier with 10 matching pelts lays out 8, and the other
			// 2 stay in the deck untouched, while a rare tier with 2 lays out both.
			int numPelts = Mathf.Min((tier == RARE_CARD_TIER) ? NUM_RARE_CARDS : NUM_CARDS, cardInfos.Count);
			for (int j = 0; j < numPelts; j++)
			{
				this.deckPile.Draw();
				yield return new WaitForSeconds(0.15f);
			}
			for (int i = 0; i < numPelts; i++)
			{
				GameObject peltObject = UnityEngine.Object.Instantiate<GameObject>(this.selectableCardPrefab, base.transform);
				peltObject.gameObject.SetActive(true);
				SelectableCard card = peltObject.GetComponent<SelectableCard>();
				card.SetInfo(cardInfos[i]);
				Vector3 peltPosition = this.PELT_CARDS_ANCHOR + this.PELT_CARD_SPACING * (float)i;
				// The x offset wraps every 4 pelts, but y and z keep stepping by i. Pelt 5
				// therefore sits one spacing right of the anchor in x, yet five spacings along in
				// y and z.
				peltPosition.x = this.PELT_CARDS_ANCHOR.x + this.PELT_CARD_SPACING.x * (float)(i % 4);
				card.transform.position = peltPosition + Vector3.back * 4f;
				Tween.Position(card.transform, peltPosition, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				card.Anim.PlayRiffleSound();
				this.peltCards.Add(card);
				// Pelt cards stay disabled, so they only show what is being paid and cannot be
				// clicked.
				card.SetEnabled(false);
				card.SetInteractionEnabled(false);
				yield return new WaitForSeconds(0.15f);
			}
			yield break;
		}

		private IEnumerator CreateTradeCards(List<CardInfo> cards, int cardsPerRow, bool rareCards)
		{
			for (int i = 0; i < cards.Count; i++)
			{
				int column = i % cardsPerRow;
				// The first cardsPerRow cards take row 1 and the rest take row 0. With 8 offers
				// and 4 per row, cards 0 to 3 are shifted by CARD_SPACING.y in z, and cards 4 to 7
				// sit at the anchor's z.
				int row = (i < cardsPerRow) ? 1 : 0;
				GameObject cardObject = UnityEngine.Object.Instantiate<GameObject>(this.selectableCardPrefab, base.transform);
				cardObject.gameObject.SetActive(true);
				SelectableCard card = cardObject.GetComponent<SelectableCard>();
				card.SetInfo(cards[i]);
				Vector3 position = this.CARDS_ANCHOR + new Vector3(this.CARD_SPACING.x * (float)column, 0f, this.CARD_SPACING.y * (float)row);
				if (rareCards)
				{
					// Rare offers all share this fixed z, so they form a single row.
					position.z = RARE_CARDS_ANCHOR_Z;
				}
				Vector3 rotation = new Vector3(90f, 90f, 90f);
				card.transform.position = position + new Vector3(0f, 0.25f, 3f);
				// Each card starts 3 units further along z and 0.25 up, with a random roll between
				// -7.5 and 0 degrees, then tweens level into place.
				card.transform.eulerAngles = rotation + new Vector3(0f, 0f, -7.5f + UnityEngine.Random.value * 7.5f);
				Tween.Position(card.transform, position, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				Tween.Rotation(card.transform, rotation, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				this.tradeCards.Add(card);
				card.SetEnabled(false);
				card.Anim.PlayQuickRiffleSound();
				yield return new WaitForSeconds(0.05f);
			}
			yield break;
		}

		private IEnumerator CleanupTradeCards(List<SelectableCard> selectableCards)
		{
			// Cards leave in reverse order of placement, 0.05 seconds apart, and each is destroyed
			// after its 0.15 second tween.
			for (int i = selectableCards.Count - 1; i >= 0; i--)
			{
				Component selectableCard = selectableCards[i];
				Vector3 position = selectableCard.transform.position + new Vector3(0f, 0.25f, 5f);
				Vector3 rotation = selectableCard.transform.eulerAngles + new Vector3(0f, 0f, -7.5f + UnityEngine.Random.value * 7.5f);
				Tween.Position(selectableCard.transform, position, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				Tween.Rotation(selectableCard.transform, rotation, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				UnityEngine.Object.Destroy(selectableCard.gameObject, 0.3f);
				yield return new WaitForSeconds(0.05f);
			}
			yield break;
		}

		private List<int> GetTradingTiers()
		{
			List<int> tiers = new List<int>();
			for (int i = 0; i < CardLoader.PeltNames.Length; i++)
			{
				// A tier counts if at least one deck card has that tier's pelt name, and its index
				// in PeltNames becomes the tier number.
				if (RunState.DeckList.Exists((CardInfo x) => x.name == CardLoader.PeltNames[i]))
				{
					tiers.Add(i);
				}
			}
			return tiers;
		}

		private List<CardInfo> GetTradeCardInfos(int tier, bool mergedPelt)
		{
			List<CardInfo> offers = new List<CardInfo>();
			List<CardInfo> cardPool;
			int numOffers;
			if (tier == RARE_CARD_TIER)
			{
				cardPool = CardLoader.GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature);
				numOffers = NUM_RARE_CARDS;
			}
			else
			{
				cardPool = CardLoader.GetUnlockedCards(CardMetaCategory.TraderOffer, CardTemple.Nature);
				numOffers = NUM_CARDS;
			}
			// The seed adds 1000 per tier to the save's current random seed, so each tier in a
			// visit draws from a different seed.
			offers = CardLoader.GetDistinctCardsFromPool(SaveManager.SaveFile.GetCurrentRandomSeed() + tier * 1000, numOffers, cardPool, tier == 1, false);
			if (mergedPelt)
			{
				offers.ForEach(delegate (CardInfo x)
				{
					// Each offer's duplicate mod is built from that card's own attack and health.
					x.Mods.Add(DuplicateMergeSequencer.GetDuplicateMod(x.Attack, x.Health));
				});
			}
			return offers;
		}

		private string GetTierName(int tier)
		{
			// Any tier other than 1 or 2 falls back to Hare. The name completes the dialogue id,
			// so tier 1 plays "TraderPeltsWolf".
			string result = "Hare";
			switch (tier)
			{
			case 1:
				result = "Wolf";
				break;
			case 2:
				result = "Golden";
				break;
			}
			return result;
		}

		[TitleAttribute("Trade Pelts", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private GameObject tradeCrates;

		private const float RARE_CARDS_ANCHOR_Z = -2f;

		private List<SelectableCard> tradeCards = new List<SelectableCard>();

		private List<SelectableCard> peltCards = new List<SelectableCard>();

		private readonly Vector3 CARDS_ANCHOR = new Vector3(-0.7f, 5.01f, -0.4f);

		/// <summary>
		/// x is the column step and y is the z step between rows; the Vector3 literal is narrowed
		/// to a Vector2.
		/// </summary>
		private readonly Vector2 CARD_SPACING = new Vector3(1.4f, -2.07f);

		private readonly Vector3 PELT_CARDS_ANCHOR = new Vector3(-2.95f, 5.01f, -1.15f);

		private readonly Vector3 PELT_CARD_SPACING = new Vector3(0.3f, 0.04f, -0.3f);

		private const int RARE_CARD_TIER = 2;

		private const int NUM_CARDS = 8;

		private const int NUM_RARE_CARDS = 4;

		private const int CARDS_PER_ROW = 4;

		private const int NO_PELTS_CURRENCY = 5;
	}
}
