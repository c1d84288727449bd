/*
 * Sets up a practice battle against mage dummies and gives them abilities as they come into play.
 * The encounter starts with a small practice mage and a force mage in the first two opponent
 * slots. Before the hand is drawn, two more small mages are queued for those slots. After turn 0,
 * a resolving small mage gets an ability chosen by its slot, and a resolving ruby mox gets one
 * too, each with a marking icon.
 */
using System.Collections;
using DiskCardGame;
using GBC;
using UnityEngine;

namespace DiskCardGame
{
	public class WizardDummyBattleSequencer : SpecialBattleSequencer
	{
		private const string DUMMY_CARD_ID = "PracticeMageSmall";

		public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
		{
			EncounterData encounterData = new EncounterData();
			EncounterData.StartCondition startCondition = new EncounterData.StartCondition();
			startCondition.cardsInOpponentSlots[0] = CardLoader.GetCardByName("PracticeMageSmall");
			startCondition.cardsInOpponentSlots[1] = CardLoader.GetCardByName("ForceMage");
			encounterData.startConditions.Add(startCondition);
			return encounterData;
		}

		public override IEnumerator PreHandDraw()
		{
			yield return TurnManager.Instance.Opponent.QueueCard(CardLoader.GetCardByName("PracticeMageSmall"), Singleton<BoardManager>.Instance.OpponentSlotsCopy[0], true, true, true);
			yield return TurnManager.Instance.Opponent.QueueCard(CardLoader.GetCardByName("PracticeMageSmall"), Singleton<BoardManager>.Instance.OpponentSlotsCopy[1], true, true, true);
		}

		public override bool RespondsToOtherCardResolve(PlayableCard card)
		{
			return card.OpponentCard;
		}

		public override IEnumerator OnOtherCardResolve(PlayableCard card)
		{
			// Cards resolving at turn 0 are skipped. Later, a small mage in slot 0 gets
			// DropRubyOnDeath, one in slot 1 gets Flying, and other slots get nothing.
			if (card.Info.name == "PracticeMageSmall" && TurnManager.Instance.TurnNumber > 0)
			{
				switch (card.Slot.Index)
				{
				case 0:
					AddIconAbilityToCard(card, Ability.DropRubyOnDeath, "WizardMarking_F2_1");
					break;
				case 1:
					AddIconAbilityToCard(card, Ability.Flying, "WizardMarking_F2_3");
					break;
				}
			}
			else if (card.Info.name == "MoxRuby")
			{
				// A resolving ruby mox is given StrafePush whatever its slot or turn.
				AddIconAbilityToCard(card, Ability.StrafePush, "WizardMarking_F2_2");
			}
			yield break;
		}

		private void AddIconAbilityToCard(PlayableCard card, Ability ability, string iconPrefabName)
		{
			// The ability comes from a temporary mod. The icon prefab is loaded from Resources by
			// name and placed at the origin of the card's display elements.
			card.AddTemporaryMod(new CardModificationInfo(ability));
			GameObject abilityIcon = Object.Instantiate(Resources.Load<GameObject>("Prefabs/GBCUI/TextAdditive/" + iconPrefabName));
			abilityIcon.transform.parent = card.GetComponentInChildren<PixelCardDisplayer>().CardElements.transform;
			abilityIcon.transform.localPosition = Vector3.zero;
		}
	}
}
