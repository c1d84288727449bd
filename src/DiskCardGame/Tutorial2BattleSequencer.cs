/*
 * Scripts the second tutorial battle. The opponent's plan is a Wolf Cub on the first turn and a
 * Bat on the second, and a start condition puts Stumps in opponent slots 0 and 2 and a Boulder in
 * player slot 1. Opening hand is deck entries 0, 3 and 4. Opponent combat hooks call
 * LearnCardSequence on the Wolf Cub and Bat and mark their abilities learned, and a flag lets the
 * Bat taunt play at most once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class Tutorial2BattleSequencer : TutorialBaseBattleSequencer
	{
		public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
		{
			EncounterData encounterData = new EncounterData
			{
				aiId = "Tutorial2AI",
				opponentTurnPlan = new List<List<CardInfo>>
				{
					new List<CardInfo>
					{
						CardLoader.GetCardByName("WolfCub")
					},
					new List<CardInfo>
					{
						CardLoader.GetCardByName("Bat")
					}
				}
			};
			// The slot arrays are indexed by board position, so index 1 is the middle player slot
			// and 0 and 2 are the outer opponent slots on either side.
			EncounterData.StartCondition startCondition = new EncounterData.StartCondition();
			startCondition.cardsInOpponentSlots[2] = CardLoader.GetCardByName("Stump");
			startCondition.cardsInPlayerSlots[1] = CardLoader.GetCardByName("Boulder");
			startCondition.cardsInOpponentSlots[0] = CardLoader.GetCardByName("Stump");
			encounterData.startConditions.Add(startCondition);
			return encounterData;
		}

		/// <summary>
		/// Skips deck entries 1 and 2, so the deck must hold at least five cards.
		/// </summary>
		public override List<CardInfo> GetFixedOpeningHand()
		{
			return new List<CardInfo>
			{
				RunState.DeckList[0],
				RunState.DeckList[3],
				RunState.DeckList[4]
			};
		}

		/// <summary>
		/// The view is locked on Board for the ambush line and then unlocked and returned to
		/// Default before the deck is set up.
		/// </summary>
		public override IEnumerator PreDeckSetup()
		{
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			Singleton<ViewManager>.Instance.SwitchToView(View.Board, false, false);
			yield return new WaitForSeconds(0.2f);
			yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You were ambushed while crossing some rough terrain.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single, null, true);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield break;
		}

		public override IEnumerator PlayerUpkeep()
		{
			int turnNumber = base.TurnNumber;
			if (turnNumber == 1)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You may now see my moves ahead of time.", -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
			}
			yield break;
		}

		public override IEnumerator CardSelectedFromHand(PlayableCard card)
		{
			base.StartCoroutine(base.SacrificesReminder(card));
			yield break;
		}

		public override IEnumerator OpponentCombatStart()
		{
			int turnNumber = base.TurnNumber;
			if (turnNumber == 2)
			{
				// If no opponent slot holds a card named "Bat", Find returns null and reading
				// .Card throws, so this relies on the Bat being on the board when turn 2 combat
				// starts.
				PlayableCard card = Singleton<BoardManager>.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card != null && x.Card.Info.name == "Bat").Card;
				yield return this.LearnCardSequence(card, "The airborne [c:bR]Bat[c:] flies over creatures to attack directly.");
				ProgressionData.SetAbilityLearned(Ability.Flying);
			}
			yield break;
		}

		public override IEnumerator OpponentCombatEnd()
		{
			int turnNumber = base.TurnNumber;
			if (turnNumber == 1)
			{
				PlayableCard card = Singleton<BoardManager>.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card != null && x.Card.Info.name == "WolfCub").Card;
				yield return this.LearnCardSequence(card, "Mind the ambitious [c:bR]Wolf Cub[c:]. It ages swiftly.");
				ProgressionData.SetAbilityLearned(Ability.Evolve);
			}
			// Checked after every opponent combat. The taunt needs a Bat on the opponent side with
			// a player card in the slot across from it, and names that card. The flag is set
			// before the language check, so outside English the taunt never plays and is not tried
			// again.
			CardSlot cardSlot = Singleton<BoardManager>.Instance.OpponentSlotsCopy.Find((CardSlot x) => x.Card != null && x.Card.Info.name == "Bat");
			if (!this.learnedFlying && cardSlot != null)
			{
				PlayableCard card = cardSlot.opposingSlot.Card;
				if (card != null)
				{
					this.learnedFlying = true;
					if (Localization.CurrentLanguage == Language.English)
					{
						yield return Singleton<TextDisplayer>.Instance.ShowUntilInput(string.Format(Localization.Translate("Ha! My [c:bR]Bat[c:] flew right over your {0}!"), card.Info.DisplayedNameLocalized), -0.65f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
					}
				}
			}
			yield break;
		}

		public override IEnumerator GameEnd(bool playerWon)
		{
			// Nothing is shown when the player loses.
			if (playerWon)
			{
				yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("You prevailed... and trekked onwards past the now bloodied terrain.", 0f, 0.4f, Emotion.Neutral, TextDisplayer.LetterAnimation.WavyJitter, DialogueEvent.Speaker.Single, null, true);
			}
			yield break;
		}

		/// <summary>
		/// Set the first time a Bat faces a player card; it is never reset.
		/// </summary>
		private bool learnedFlying;
	}
}
