/*
 * Battle setup and in-battle reactions for the Prospector boss fight. BuildCustomEncounter takes
 * the base encounter and adds the Prospector's turn plan, a Boulder on the player's side and the
 * ProspectorAI. Two trigger pairs each react once per battle: a taunt the first time an opponent's
 * Bloodhound targets a slot, and close-up dialogue when a Mule dies.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class ProspectorBattleSequencer : Part1BossBattleSequencer
{
	public override Opponent.Type BossType => Opponent.Type.ProspectorBoss;

	protected override StoryEvent DefeatedStoryEvent => StoryEvent.ProspectorDefeated;

	/// <summary>
	/// Set in OnSlotTargetedForAttack, so the taunt shows at most once per battle.
	/// </summary>
	private bool bloodhoundMessageShown;

	/// <summary>
	/// Set in OnOtherCardDie, so the Mule dialogue plays at most once per battle.
	/// </summary>
	private bool muleMessageShown;

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounterData = base.BuildCustomEncounter(nodeData);
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/ProspectorBossP1");
		// Runs before the tutorial run is completed get one extra difficulty. For example, a
		// difficulty modifier of 2 gives 5 + 2 + 1 = 8 then, and 7 afterwards.
		int tutorialDifficultyBonus = (StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted) ? 0 : 1);
		encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 5 + RunState.Run.difficultyModifier + tutorialDifficultyBonus, false);
		EncounterData.StartCondition startCondition = new EncounterData.StartCondition();
		// The Boulder starts in player slot index 3, occupying that slot from the first turn.
		startCondition.cardsInPlayerSlots[3] = CardLoader.GetCardByName("Boulder");
		encounterData.startConditions.Add(startCondition);
		encounterData.aiId = "ProspectorAI";
		return encounterData;
	}

	public override IEnumerator PlayerUpkeep()
	{
		// Trailer builds deal a talking Stoat, let the D key destroy the Stoat card, and then hold
		// upkeep on a very long wait.
		if (ScriptDefines.SPECIAL_TRAILER_BUILD)
		{
			CustomCoroutine.WaitOnConditionThenExecute(() => Input.GetKeyDown(KeyCode.D), delegate
			{
				UnityEngine.Object.Destroy(GameObject.Find("Card (Stoat)"));
			});
			yield return Singleton<CardSpawner>.Instance.SpawnCardToHand(CardLoader.GetCardByName("Stoat_Talking"), 0.25f);
			yield return new WaitForSeconds(1000f);
		}
		yield return base.PlayerUpkeep();
	}

	public override bool RespondsToSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
	{
		// Only the opponent's own Bloodhound triggers the taunt, and only until it has been shown.
		if (attacker != null && attacker.OpponentCard)
		{
			return (attacker.Info).name == "Bloodhound" && !bloodhoundMessageShown;
		}
		return false;
	}

	public override IEnumerator OnSlotTargetedForAttack(CardSlot slot, PlayableCard attacker)
	{
		bloodhoundMessageShown = true;
		// The taunt is started but not awaited, so the attack resumes after 0.75 seconds while the
		// text stays up for 3.
		StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("Git 'em!", 3f));
		yield return new WaitForSeconds(0.75f);
	}

	public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		// Any card named Mule triggers this, whichever side it was on.
		if (!muleMessageShown)
		{
			return (card.Info).name == "Mule";
		}
		return false;
	}

	public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
	{
		muleMessageShown = true;
		Singleton<ViewManager>.Instance.SwitchToView(View.BossCloseup, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.1f);
		yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("ProspectorMuleKilled");
	}
}
