/*
 * Sets up the Angler boss fight: names the boss type and the story event for its defeat, and
 * builds the encounter from the base version with a turn plan taken from the Angler's first-phase
 * blueprint.
 */
namespace DiskCardGame;

public class AnglerBattleSequencer : Part1BossBattleSequencer
{
	public override Opponent.Type BossType => Opponent.Type.AnglerBoss;

	protected override StoryEvent DefeatedStoryEvent => StoryEvent.AnglerDefeated;

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounterData = base.BuildCustomEncounter(nodeData);
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/AnglerBossP1");
		// Built at 10 plus the run's difficulty modifier, between the Prospector's 5 and the Trapper/Trader's 15.
		encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 10 + RunState.Run.difficultyModifier, false);
		return encounterData;
	}
}
