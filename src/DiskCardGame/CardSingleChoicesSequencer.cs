using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// A card choice where the player takes exactly one card. Each choice becomes a selectable
	/// card: a choice with a card shows it face up, a cost or tribe choice starts face down and
	/// turns into a random card of that cost or tribe when flipped. A card can be taken only once
	/// no other choice is face down. The taken card joins the deck.
	/// </summary>
	public class CardSingleChoicesSequencer : CardChoicesSequencer
	{
		/// <summary>
		/// Uses the node's override choices when it has them, else the generator's choices for the
		/// current seed.
		/// </summary>
		public override IEnumerator CardSelectionSequence(SpecialNodeData nodeData)
		{
			CardChoicesNodeData choicesData = nodeData as CardChoicesNodeData;
			List<CardChoice> choices;
			if (choicesData != null && choicesData.overrideChoices != null)
			{
				choices = choicesData.overrideChoices;
			}
			else
			{
				choices = this.choiceGenerator.GenerateChoices(choicesData, SaveManager.SaveFile.GetCurrentRandomSeed());
			}
			// The row is centred on this object: three cards sit at -1.5, 0 and 1.5.
			this.selectableCards = base.SpawnCards(choices.Count, base.transform, new Vector3(-0.75f * (float)(choices.Count - 1), 0f, 0f), 1.5f);
			for (int i = 0; i < this.selectableCards.Count; i++)
			{
				SelectableCard card = this.selectableCards[i];
				card.ChoiceInfo = choices[i];
				base.PlaceSelectableCard(card, this.SPAWNED_CARD_OFFSET);
				if (choices[i].CardInfo != null)
				{
					card.Initialize(choices[i].CardInfo, this.OnRewardChosen, this.OnCardFlipped, false, this.OnCardInspected);
				}
				else
				{
					card.Initialize(this.GetChoiceCardbackTexture(choices[i]), this.OnRewardChosen, this.OnCardFlipped, this.OnCardInspected);
				}
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(0.2f);
			foreach (SelectableCard card in this.selectableCards)
			{
				card.SetEnabled(true);
			}
			base.SetCollidersEnabled(true);
			// Reset before waiting so a reward left from an earlier choice cannot end the wait.
			this.chosenReward = null;
			base.EnableViewDeck(ViewController.ControlMode.CardChoice, base.transform.position);
			yield return new WaitUntil(() => this.chosenReward != null);
			base.DisableViewDeck();
			ProgressionData.SetMechanicLearned(MechanicsConcept.CardChoice);
			if (choicesData != null && choicesData.choicesType == CardChoicesType.Cost)
			{
				ProgressionData.SetMechanicLearned(MechanicsConcept.CostBasedCardChoice);
			}
			else if (choicesData != null && choicesData.choicesType == CardChoicesType.Tribe)
			{
				ProgressionData.SetMechanicLearned(MechanicsConcept.TribeBasedCardChoice);
			}
			yield return this.AddCardToDeckAndCleanUp(this.chosenReward);
			yield break;
		}

		/// <summary>
		/// Moves the card onto the deck pile, adds it to the deck and removes the cards not taken.
		/// </summary>
		protected virtual IEnumerator AddCardToDeckAndCleanUp(SelectableCard card)
		{
			this.deckPile.MoveCardToPile(card, true, 0f, 0.7f);
			this.AddChosenCardToDeck();
			this.CleanupMushrooms();
			yield return new WaitForSeconds(0.5f);
			this.CleanUpCards();
			yield break;
		}

		/// <summary>
		/// The chosen card joins the pile on the table and the current deck in the save.
		/// </summary>
		protected void AddChosenCardToDeck()
		{
			this.deckPile.AddToPile(this.chosenReward.transform);
			SaveManager.SaveFile.CurrentDeck.AddCard(this.chosenReward.Info);
			this.chosenReward.OnCardAddedToDeck();
		}

		/// <summary>
		/// The cards not taken leave the board and are destroyed; the taken card stays with the
		/// pile.
		/// </summary>
		protected void CleanUpCards()
		{
			foreach (SelectableCard card in this.selectableCards)
			{
				if (card != null && card != this.chosenReward)
				{
					card.SetEnabled(false);
					card.ExitBoard(0.3f, Vector3.forward * 3f);
					Object.Destroy(card.gameObject, 0.5f);
				}
			}
			this.selectableCards.Clear();
			if (this.gamepadGrid != null)
			{
				this.gamepadGrid.Rows[0].interactables.Clear();
			}
		}

		/// <summary>
		/// Shrinks and hides the mushrooms that are showing beside the choices, if any.
		/// </summary>
		protected void CleanupMushrooms()
		{
			foreach (GameObject mushroom in this.mushrooms)
			{
				if (mushroom.activeSelf)
				{
					mushroom.GetComponentInChildren<Animator>().Play("mushroom_shrink", 0, 0f);
					CustomCoroutine.WaitThenExecute(0.5f, delegate
					{
						mushroom.SetActive(false);
					}, false);
				}
			}
		}

		/// <summary>
		/// The first pick wins, and every card then stops taking input. While another choice is
		/// still face down the pick is refused and a hint is shown instead.
		/// </summary>
		protected void OnRewardChosen(SelectableCard card)
		{
			if (this.selectableCards.Exists((SelectableCard x) => x != card && x.Flipped))
			{
				HintsHandler.OnClickCardChoiceWhileOtherFlipped();
				return;
			}
			if (this.chosenReward == null)
			{
				this.chosenReward = card;
				foreach (SelectableCard selectableCard in this.selectableCards)
				{
					selectableCard.SetEnabled(false);
				}
			}
		}

		/// <summary>
		/// A cost or tribe choice rolls its card when flipped, seeded by the save seed plus the
		/// card's place in the row.
		/// </summary>
		protected void OnCardFlipped(SelectableCard card)
		{
			CardChoice choice = card.ChoiceInfo;
			if (choice != null && choice.CardInfo == null)
			{
				int randomSeed = SaveManager.SaveFile.GetCurrentRandomSeed() + this.selectableCards.IndexOf(card);
				CardInfo info;
				if (choice.resourceType == ResourceType.Bone)
				{
					info = CardLoader.GetRandomChoosableBonesCard(randomSeed);
				}
				else if (choice.resourceAmount > 0)
				{
					info = CardLoader.GetRandomChoosableCardWithCost(randomSeed, choice.resourceAmount);
				}
				else
				{
					info = CardLoader.GetRandomChoosableCardOfTribe(randomSeed, choice.tribe);
				}
				// No card of that cost or tribe is unlocked: any choosable card stands in.
				if (info == null)
				{
					info = CardLoader.GetRandomChoosableCard(randomSeed, CardTemple.Nature);
				}
				choice.CardInfo = info;
				card.SetInfo(info);
			}
		}

		/// <summary>
		/// The back art names what the face-down card stands for, for example card_back_blood2,
		/// card_back_bone or card_back_insect.
		/// </summary>
		private Texture GetChoiceCardbackTexture(CardChoice choice)
		{
			string backName;
			if (choice.resourceType == ResourceType.Bone)
			{
				backName = "bone";
			}
			else if (choice.resourceAmount > 0)
			{
				backName = "blood" + choice.resourceAmount;
			}
			else
			{
				backName = choice.tribe.ToString().ToLowerInvariant();
			}
			return ResourceBank.Get<Texture>("Art/Cards/ChoiceBacks/card_back_" + backName);
		}

		[Header("Single Choices")]
		[SerializeField]
		protected CardChoiceGenerator choiceGenerator;

		[SerializeField]
		private List<GameObject> mushrooms = new List<GameObject>();

		protected SelectableCard chosenReward;

		private readonly Vector3 SPAWNED_CARD_OFFSET = new Vector3(1f, 4f, 3f);
	}
}
