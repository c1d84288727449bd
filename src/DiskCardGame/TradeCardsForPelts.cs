using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The trader's phase of a boss battle. For each pelt kind the player holds in hand, offers are
	/// laid over the opponent's queue; clicking one pays a pelt of that kind from the hand and puts
	/// the offered card into the hand. Hare pelts buy trader offers, wolf pelts buy trader offers
	/// with an extra learned sigil, golden pelts buy rare cards.
	/// </summary>
	public class TradeCardsForPelts : BossBehaviour
	{
		/// <summary>
		/// The three counts are the offers per pelt kind (at most one per queue slot); maxTrades
		/// caps the trades of the whole phase. Empty dialogue ids are skipped. A kind's round ends
		/// when its pelts or offers run out or no trades are left.
		/// </summary>
		public IEnumerator TradePhase(int numHareOffers, int numWolfOffers, int numGoldenOffers, int maxTrades, string preTradeDialogueId, string postTradeDialogueId)
		{
			if (!string.IsNullOrEmpty(preTradeDialogueId))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(preTradeDialogueId);
			}
			int[] offerCounts = new int[]
			{
				numHareOffers,
				numWolfOffers,
				numGoldenOffers
			};
			this.tradesLeft = maxTrades;
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.TraderCardsForPeltsPhase, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			for (int i = 0; i < offerCounts.Length; i++)
			{
				int tier = i;
				if (this.tradesLeft > 0 && offerCounts[tier] > 0 && this.GetPeltInHand(tier) != null)
				{
					yield return this.CreateOffers(tier, offerCounts[tier]);
					yield return new WaitUntil(() => this.pendingTrades == 0 && (this.tradesLeft <= 0 || this.offers.Count == 0 || this.GetPeltInHand(tier) == null));
					yield return this.CleanUpOffers();
				}
			}
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(Singleton<BoardManager>.Instance.DefaultViewMode, false);
			if (!string.IsNullOrEmpty(postTradeDialogueId))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(postTradeDialogueId);
			}
			yield break;
		}

		/// <summary>
		/// Offers are drawn without repeats, seeded by the save seed plus tier × 1000.
		/// </summary>
		private IEnumerator CreateOffers(int tier, int numOffers)
		{
			List<CardInfo> pool = (tier == 2) ? CardLoader.GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature) : CardLoader.GetUnlockedCards(CardMetaCategory.TraderOffer, CardTemple.Nature);
			List<CardInfo> infos = CardLoader.GetDistinctCardsFromPool(SaveManager.SaveFile.GetCurrentRandomSeed() + tier * 1000, numOffers, pool, tier == 1, false);
			List<HighlightedInteractable> queueSlots = Singleton<BoardManager>.Instance.OpponentQueueSlots;
			for (int i = 0; i < infos.Count && i < queueSlots.Count; i++)
			{
				SelectableCard offer = Object.Instantiate<GameObject>(ResourceBank.Get<GameObject>("Prefabs/Cards/SelectableCard")).GetComponent<SelectableCard>();
				offer.SetInfo(infos[i]);
				Vector3 position = queueSlots[i].transform.position + Vector3.up * 0.05f;
				offer.transform.position = position + Vector3.forward * 3f;
				offer.transform.eulerAngles = new Vector3(90f, 0f, 0f);
				Tween.Position(offer.transform, position, 0.15f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				offer.Anim.PlayQuickRiffleSound();
				offer.CursorSelectStarted += delegate (MainInputInteractable c)
				{
					this.OnOfferSelected(c as SelectableCard, tier);
				};
				this.offers.Add(offer);
				yield return new WaitForSeconds(0.05f);
			}
			yield break;
		}

		/// <summary>
		/// Ignored without a matching pelt in hand or with no trades left.
		/// </summary>
		private void OnOfferSelected(SelectableCard offer, int tier)
		{
			PlayableCard pelt = this.GetPeltInHand(tier);
			if (this.tradesLeft > 0 && pelt != null && this.offers.Contains(offer))
			{
				this.tradesLeft--;
				this.offers.Remove(offer);
				base.StartCoroutine(this.CompleteTrade(pelt, offer));
			}
		}

		/// <summary>
		/// The pelt leaves the hand at once and flies to the offer; both are then removed and a
		/// playable copy of the offer is added to the hand.
		/// </summary>
		private IEnumerator CompleteTrade(PlayableCard pelt, SelectableCard offer)
		{
			this.pendingTrades++;
			Singleton<PlayerHand>.Instance.RemoveCardFromHand(pelt);
			Tween.Position(pelt.transform, offer.transform.position + Vector3.up * 0.1f, 0.2f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.25f);
			Object.Destroy(pelt.gameObject);
			Tween.Position(offer.transform, offer.transform.position + Vector3.forward * 5f, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
			Object.Destroy(offer.gameObject, 0.2f);
			yield return Singleton<PlayerHand>.Instance.AddCardToHand(CardSpawner.SpawnPlayableCard(offer.Info), new Vector3(0f, 8f, 2.5f), 0f);
			this.pendingTrades--;
			yield break;
		}

		private IEnumerator CleanUpOffers()
		{
			foreach (SelectableCard offer in this.offers)
			{
				Tween.Position(offer.transform, offer.transform.position + Vector3.forward * 5f, 0.15f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				Object.Destroy(offer.gameObject, 0.2f);
				yield return new WaitForSeconds(0.05f);
			}
			this.offers.Clear();
			yield return new WaitForSeconds(0.2f);
			yield break;
		}

		/// <summary>
		/// A pelt of the tier's kind in the player's hand, or null.
		/// </summary>
		private PlayableCard GetPeltInHand(int tier)
		{
			string peltName = CardLoader.PeltNames[tier];
			return Singleton<PlayerHand>.Instance.CardsInHand.Find((PlayableCard x) => x.Info.name == peltName);
		}

		private List<SelectableCard> offers = new List<SelectableCard>();

		private int tradesLeft;

		private int pendingTrades;
	}
}
