/*
 * Runs the pelt-shop visit as one coroutine: it stages the table, shows three pelt cards priced by
 * region tier and trapper status, lets the player pay with weights from the currency bowl, and
 * ends when the purchased pile is clicked. Buying goes through TryBuyPelt and then GainPelt, which
 * adds the card to the player deck and refills the same slot with a fresh pelt, so each slot can
 * be bought again and again. Hovering a pelt lifts the weights its price would cost, and clicking
 * any weight lays all weights out in a grid.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class BuyPeltsSequencer : ManagedBehaviour
	{
		private bool TrapperBossDefeated
		{
			get
			{
				return StoryEventsData.EventCompleted(StoryEvent.TrapperTraderDefeated);
			}
		}

		/// <summary>
		/// Prices for slots 0 to 2 are 2, 4 plus the region tier, and 7 plus twice the tier, halved
		/// with integer division once the trapper boss is beaten. At tier 1 that gives 2, 5 and 9,
		/// or 1, 2 and 4 after the defeat. A new array is built on every read, so prices always
		/// follow the current tier.
		/// </summary>
		private int[] PeltPrices
		{
			get
			{
				return new int[]
				{
					2 / ((!this.TrapperBossDefeated) ? 1 : 2),
					(4 + RunState.CurrentRegionTier) / ((!this.TrapperBossDefeated) ? 1 : 2),
					(7 + RunState.CurrentRegionTier * 2) / ((!this.TrapperBossDefeated) ? 1 : 2)
				};
			}
		}

		/// <summary>
		/// The BuyingPelts mechanic is only marked learned near the end, so the three tutorial
		/// checks in this coroutine all give the same answer for the whole visit.
		/// </summary>
		public IEnumerator BuyPelts(BuyPeltsNodeData nodeData)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.25f);
			this.knife.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			this.trap.SetActive(true);
			yield return new WaitForSeconds(0.1f);
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuyingPelts))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBuyPeltsIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			LeshyAnimationController.Instance.PutOnMask(LeshyAnimationController.Mask.Trapper, true);
			yield return new WaitForSeconds(1.5f);
			if (this.TrapperBossDefeated)
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperIntroReducedCost", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			else
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperIntro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			// Not yielded: the deck pile fills with one card per deck entry while the view changes
			// and the pelts appear.
			base.StartCoroutine(this.deckPile.SpawnCards(RunState.DeckList.Count, 1f));
			yield return new WaitForSeconds(1f);
			Singleton<ViewManager>.Instance.SwitchToView(View.TradingTopDown, false, false);
			yield return new WaitForSeconds(0.3f);
			// Three null slots let CreatePelt store each pelt by its index, and slot order matches
			// both PeltPrices and CardLoader.PeltNames.
			this.peltsForSale = new List<SelectableCard>
			{
				null,
				null,
				null
			};
			for (int i = 0; i < 3; i++)
			{
				this.CreatePelt(i, this.PeltPrices[i], 0f);
				yield return new WaitForSeconds(0.1f);
			}
			this.weightsBlocker.gameObject.SetActive(true);
			yield return Singleton<CurrencyBowl>.Instance.SpillOnTable();
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.GainCurrency))
			{
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBuyPeltsCurrency", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				ProgressionData.SetMechanicLearned(MechanicsConcept.GainCurrency);
			}
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.Trading, false);
			// The free pelt is given before purchases are enabled, and no currency is deducted for
			// it.
			yield return this.GiveFreePeltSequence();
			bool tradingCompleted = false;
			this.purchasedPile.SetEnabled(true);
			this.EnableWeightInteraction();
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuyingPelts))
			{
				// In the tutorial the first pile click only opens the pile dialogue; the
				// trading-done handler is added after it, so a later click is what ends trading.
				bool clickedPile = false;
				this.purchasedPile.CursorSelectEnded += delegate(MainInputInteractable k)
				{
					clickedPile = true;
				};
				yield return new WaitUntil(() => clickedPile);
				Singleton<ViewManager>.Instance.SwitchToView(View.BossCloseup, false, false);
				yield return new WaitForSeconds(0.1f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBuyPeltsPile", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				Singleton<ViewManager>.Instance.SwitchToView(View.TradingTopDown, false, false);
				yield return new WaitForSeconds(0.3f);
			}
			this.purchasedPile.CursorSelectEnded += delegate(MainInputInteractable l)
			{
				tradingCompleted = true;
			};
			// Trading lasts until the purchased pile is clicked, and purchases happen in the
			// meantime through the pelt handlers set in CreatePelt.
			yield return new WaitUntil(() => tradingCompleted);
			Singleton<ViewManager>.Instance.SwitchToView(View.TradingTopDown, false, true);
			this.DisableWeightInteraction();
			this.purchasedPile.SetEnabled(false);
			this.purchasedPile.ClearDelegates();
			// Moves every purchased pelt face down onto the deck pile, last bought first, before
			// the list is emptied.
			for (int i = this.purchasedPelts.Count - 1; i >= 0; i--)
			{
				this.purchasedPelts[i].Anim.PlayQuickRiffleSound();
				this.purchasedPelts[i].SetFaceDown(true, false);
				yield return new WaitForSeconds(0.05f);
				this.deckPile.MoveCardToPile(this.purchasedPelts[i], false, 0f, 0.7f);
				this.deckPile.AddToPile(this.purchasedPelts[i].transform);
				yield return new WaitForSeconds(0.05f);
			}
			this.purchasedPelts.Clear();
			// Unsold pelts slide back 3 units, staggered 0.05 seconds per slot, and are destroyed
			// after 0.35 seconds, once the slide has finished.
			foreach (SelectableCard card in this.peltsForSale)
			{
				int index = this.peltsForSale.IndexOf(card);
				Tween.LocalPosition(card.transform, card.transform.localPosition + Vector3.forward * 3f, 0.2f, 0.05f * (float)index, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				card.SetEnabled(false);
				UnityEngine.Object.Destroy(card.gameObject, 0.35f);
			}
			this.peltsForSale.Clear();
			this.weightsBlocker.gameObject.SetActive(false);
			yield return base.StartCoroutine(Singleton<CurrencyBowl>.Instance.CleanUpFromTableAndExit());
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.1f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperOutro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield return LeshyAnimationController.Instance.TakeOffMask();
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.BuyingPelts))
			{
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialBuyPeltsOutro", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				ProgressionData.SetMechanicLearned(MechanicsConcept.BuyingPelts);
			}
			yield return new WaitForSeconds(0.25f);
			// Yielded so the deck pile is cleared before the trap and knife play their exit
			// animations.
			yield return base.StartCoroutine(this.deckPile.DestroyCards(0.5f));
			this.trap.GetComponentInChildren<Animator>().Play("exit", 0, 0f);
			// The trap is hidden 0.5 seconds after its exit animation starts, without holding up
			// the coroutine.
			CustomCoroutine.WaitThenExecute(0.5f, delegate()
			{
				this.trap.SetActive(false);
			}, false);
			yield return new WaitForSeconds(0.2f);
			this.knife.GetComponentInChildren<Animator>().Play("exit", 0, 0f);
			yield return new WaitForSeconds(0.5f);
			this.knife.SetActive(false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			// Returns to the map only when a GameFlowManager exists; otherwise the sequence simply
			// ends here.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		/// <summary>
		/// Gives the slot 0 pelt, the cheapest one, at no cost; GainPelt refills that slot before
		/// the dialogue plays.
		/// </summary>
		private IEnumerator GiveFreePeltSequence()
		{
			this.GainPelt(this.peltsForSale[0]);
			yield return new WaitForSeconds(0.75f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TrapperFreePelt", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield break;
		}

		/// <summary>
		/// Spawns a pelt for a slot and stores it in peltsForSale at that index, replacing any card
		/// already there. The x positions are -0.6, 1.0 and 2.6 for slots 0 to 2. Each card starts
		/// 3 units forward and tweens in with a random tilt between -2 and 2 degrees.
		/// </summary>
		private void CreatePelt(int index, int price, float tweenDelay = 0f)
		{
			GameObject peltObject = UnityEngine.Object.Instantiate<GameObject>(this.selectableCardPrefab, base.transform);
			SelectableCard pelt = peltObject.GetComponent<SelectableCard>();
			pelt.gameObject.SetActive(true);
			CardInfo cardByName = CardLoader.GetCardByName(CardLoader.PeltNames[index]);
			pelt.SetInfo(cardByName);
			// A zero price gets no tag.
			if (price > 0)
			{
				this.AddPricetagToCard(pelt, price, tweenDelay);
			}
			Vector3 targetPosition = this.PELT_CARDS_ANCHOR + this.PELT_SPACING * (float)index;
			peltObject.transform.localPosition = targetPosition + Vector3.forward * 3f;
			Tween.LocalPosition(peltObject.transform, targetPosition, 0.2f, tweenDelay, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			Tween.Rotate(peltObject.transform, new Vector3(0f, 0f, -2f + UnityEngine.Random.value * 4f), Space.Self, 0.25f, tweenDelay, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			CustomCoroutine.WaitThenExecute(tweenDelay, new Action(pelt.Anim.PlayRiffleSound), false);
			// Each handler keeps the price from creation: clicking tries to buy, hovering lifts
			// that many weights, and leaving drops them again.
			pelt.CursorSelectStarted += delegate(MainInputInteractable c)
			{
				this.TryBuyPelt(c as SelectableCard);
			};
			pelt.CursorEntered += delegate(MainInputInteractable c)
			{
				this.ShowWeightsHighlighted(price);
			};
			pelt.CursorExited += delegate(MainInputInteractable c)
			{
				this.StopWeightsHighlighted();
			};
			this.peltsForSale[index] = pelt;
		}

		/// <summary>
		/// The price is used directly as an index into pricetagTextures, so that array needs an
		/// entry for every price the shop can show.
		/// </summary>
		private void AddPricetagToCard(SelectableCard card, int priceIndex, float tweenDelay)
		{
			GameObject pricetag = UnityEngine.Object.Instantiate<GameObject>(this.pricetagPrefab);
			pricetag.transform.SetParent(card.transform);
			pricetag.transform.localPosition = new Vector3(-0.4f + UnityEngine.Random.value * 0.1f, 0.95f, -0.03f);
			pricetag.transform.localEulerAngles = new Vector3(-90f, -90f, 90f);
			pricetag.name = "pricetag";
			pricetag.GetComponentInChildren<Renderer>().material.mainTexture = this.pricetagTextures[priceIndex];
			Tween.LocalRotation(pricetag.transform, new Vector3(-80f + UnityEngine.Random.value * -20f, -90f, 90f), 0.25f, tweenDelay, Tween.EaseOut, Tween.LoopType.None, null, null, true);
		}

		/// <summary>
		/// Finds the slot in peltsForSale before CreatePelt overwrites it with a replacement at the
		/// same price. The bought card's pricetag is found by the name set in AddPricetagToCard and
		/// unparented, so it can fly off and be destroyed instead of following the card into the
		/// pile.
		/// </summary>
		private void GainPelt(SelectableCard pelt)
		{
			int index = this.peltsForSale.IndexOf(pelt);
			this.purchasedPelts.Add(pelt);
			this.CreatePelt(index, this.PeltPrices[index], 0.25f);
			Transform pricetag = pelt.transform.Find("pricetag");
			if (pricetag != null)
			{
				pricetag.parent = null;
				Tween.Position(pricetag, pricetag.position + Vector3.forward + Vector3.up * 2f, 0.2f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				Tween.Rotate(pricetag, new Vector3(45f, 0f, 0f), Space.World, 0.2f, 0f, Tween.EaseIn, Tween.LoopType.None, null, null, true);
				UnityEngine.Object.Destroy(pricetag.gameObject, 0.4f);
			}
			pelt.SetEnabled(false);
			pelt.Anim.PlayRiffleSound();
			this.purchasedPile.MoveCardToPile(pelt, false, 0f, 0.7f);
			this.purchasedPile.AddToPile(pelt.transform);
			// The card joins the run deck here, for free and bought pelts alike.
			RunState.Run.playerDeck.AddCard(pelt.Info);
		}

		/// <summary>
		/// Reads the price from the pelt's current slot. With enough currency, that many weights
		/// leave the bowl, each one rising and then flying off 0.05 seconds after the previous, and
		/// each is destroyed after 0.5 seconds; then the pelt is gained and the price deducted.
		/// Otherwise a short notice is shown, unless dialogue is already on screen.
		/// </summary>
		private void TryBuyPelt(SelectableCard pelt)
		{
			int index = this.peltsForSale.IndexOf(pelt);
			int price = this.PeltPrices[index];
			if (RunState.Run.currency >= price)
			{
				List<Rigidbody> paidWeights = Singleton<CurrencyBowl>.Instance.TakeWeights(price);
				foreach (Rigidbody token in paidWeights)
				{
					float delay = (float)paidWeights.IndexOf(token) * 0.05f;
					Tween.Position(token.transform, token.transform.position + Vector3.up * 0.5f, 0.075f, delay, Tween.EaseIn, Tween.LoopType.None, null, null, true);
					Tween.Position(token.transform, new Vector3(0f, 5.5f, 4f), 0.3f, 0.125f + delay, Tween.EaseOut, Tween.LoopType.None, null, null, true);
					UnityEngine.Object.Destroy(token.gameObject, 0.5f);
				}
				this.GainPelt(pelt);
				RunState.Run.currency -= price;
				return;
			}
			if (!Singleton<TextDisplayer>.Instance.Displaying)
			{
				base.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("You'll need more teeth for that one.", 3f, 0f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
			}
		}

		/// <summary>
		/// Makes each weight clickable, and a click on any one of them organizes all of them.
		/// </summary>
		private void EnableWeightInteraction()
		{
			foreach (Rigidbody rigidbody in Singleton<CurrencyBowl>.Instance.ActiveWeights)
			{
				GenericMainInputInteractable genericMainInputInteractable = rigidbody.gameObject.AddComponent<GenericMainInputInteractable>();
				genericMainInputInteractable.SetCursorType(CursorType.Point);
				genericMainInputInteractable.CursorSelectStarted += delegate(MainInputInteractable i)
				{
					this.OrganizeWeights();
				};
			}
		}

		private void DisableWeightInteraction()
		{
			Singleton<CurrencyBowl>.Instance.ActiveWeights.ForEach(delegate(Rigidbody x)
			{
				UnityEngine.Object.Destroy(x.gameObject.GetComponent<GenericMainInputInteractable>());
			});
		}

		/// <summary>
		/// Lays weights out in rows of five from weightOrganizeAnchor, each row 0.6 further left
		/// and each column 0.3 further back, with up to 0.05 of jitter. Weight 7 lands in row 1,
		/// column 2, so 0.6 left and 0.6 back. Colliders are off during each 0.15 second tween and
		/// come back on when it ends.
		/// </summary>
		private void OrganizeWeights()
		{
			int weightsPerRow = 5;
			List<Rigidbody> activeWeights = Singleton<CurrencyBowl>.Instance.ActiveWeights;
			for (int i = 0; i < activeWeights.Count; i++)
			{
				int row = Mathf.FloorToInt((float)i / (float)weightsPerRow);
				int column = i % weightsPerRow;
				Vector3 position = this.weightOrganizeAnchor.position + Vector3.left * (float)row * 0.6f + Vector3.back * (float)column * 0.3f + UnityEngine.Random.onUnitSphere * 0.05f;
				Rigidbody token = activeWeights[i];
				token.GetComponent<Collider>().enabled = false;
				Tween.Position(token.transform, position, 0.15f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, delegate()
				{
					token.GetComponent<Collider>().enabled = true;
				}, true);
			}
			// Removing the click components means the layout happens only once, since
			// EnableWeightInteraction runs once per visit.
			this.DisableWeightInteraction();
		}

		/// <summary>
		/// Lifts the last amount weights in ActiveWeights to 0.1 above the anchor's height and
		/// freezes their physics; with 6 weights and an amount of 4, indices 2 to 5 rise. Nothing
		/// happens if fewer weights remain than the price.
		/// </summary>
		private void ShowWeightsHighlighted(int amount)
		{
			if (Singleton<CurrencyBowl>.Instance.ActiveWeights.Count >= amount)
			{
				for (int i = Singleton<CurrencyBowl>.Instance.ActiveWeights.Count - amount; i < Singleton<CurrencyBowl>.Instance.ActiveWeights.Count; i++)
				{
					Rigidbody rigidbody = Singleton<CurrencyBowl>.Instance.ActiveWeights[i];
					rigidbody.GetComponent<Collider>().enabled = false;
					rigidbody.isKinematic = true;
					Vector3 position = rigidbody.transform.position;
					position.y = this.weightOrganizeAnchor.position.y + 0.1f;
					Tween.Position(rigidbody.transform, position, 0.1f, 0f, null, Tween.LoopType.None, null, null, true);
				}
			}
		}

		/// <summary>
		/// Stops tweens and restores physics and colliders on every weight, lifted or not.
		/// </summary>
		private void StopWeightsHighlighted()
		{
			Singleton<CurrencyBowl>.Instance.ActiveWeights.ForEach(delegate(Rigidbody x)
			{
				Tween.Stop(x.transform.GetInstanceID());
				x.isKinematic = false;
				x.GetComponent<Collider>().enabled = true;
			});
		}

		[Title("References", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private CardPile deckPile;

		[SerializeField]
		private CardPile purchasedPile;

		[SerializeField]
		private GameObject weightsBlocker;

		[SerializeField]
		private GameObject trap;

		[SerializeField]
		private GameObject knife;

		[SerializeField]
		private Transform weightOrganizeAnchor;

		[Title("Resources", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private GameObject selectableCardPrefab;

		[SerializeField]
		private GameObject pricetagPrefab;

		[SerializeField]
		private Texture[] pricetagTextures;

		private readonly Vector3 PELT_CARDS_ANCHOR = new Vector3(-0.6f, 5.01f, -0.55f);

		private readonly Vector3 PELT_SPACING = new Vector3(1.6f, 0f, 0f);

		/// <summary>
		/// Indexed by slot 0 to 2; when a pelt is gained its entry is replaced, not removed.
		/// </summary>
		private List<SelectableCard> peltsForSale;

		/// <summary>
		/// Pelts gained during this visit, emptied once they move to the deck pile.
		/// </summary>
		private List<SelectableCard> purchasedPelts = new List<SelectableCard>();
	}
}
