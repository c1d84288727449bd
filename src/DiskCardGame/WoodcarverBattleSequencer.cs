/*
 * Battle sequencer for the Woodcarver boss, built on the generic BossBattleSequencer rather than
 * the Part 1 one. Its turn plan comes from the WoodcarverBossP1 blueprint at a fixed difficulty of
 * 5, with no run modifier. The background eyes light up during the opponent's upkeep and go dark
 * at the player's upkeep.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame;

public class WoodcarverBattleSequencer : BossBattleSequencer
{
	public override Opponent.Type BossType => Opponent.Type.WoodcarverBoss;

	protected override StoryEvent DefeatedStoryEvent => StoryEvent.WoodcarverDefeated;

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounterData = base.BuildCustomEncounter(nodeData);
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/WoodcarverBossP1");
		encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 5, false);
		return encounterData;
	}

	public override IEnumerator OpponentUpkeep()
	{
		// Switches to the default view before lighting the eyes so the change is visible.
		Singleton<ViewManager>.Instance.SwitchToView(View.Default, immediate: false, lockAfter: false);
		yield return new WaitForSeconds(0.25f);
		SetBackgroundTotemsLit(lit: true);
		yield return new WaitForSeconds(0.75f);
	}

	public override IEnumerator PlayerUpkeep()
	{
		SetBackgroundTotemsLit(lit: false);
		yield break;
	}

	/// <summary>
	/// Requires the current opponent to be a WoodcarverBossOpponent; with any other opponent the
	/// cast gives null and the call throws.
	/// </summary>
	private void SetBackgroundTotemsLit(bool lit)
	{
		(Singleton<TurnManager>.Instance.Opponent as WoodcarverBossOpponent).SetBackgroundEyesLit(lit);
	}
}
