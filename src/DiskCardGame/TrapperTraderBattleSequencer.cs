/*
 * Encounter setup for the Trapper/Trader boss. The base turn plan is replaced with the
 * TrapperTraderBossP1 blueprint at difficulty 15 plus the run's difficulty modifier, and the
 * opponent starts with two TrapFrogs and a Trap already on its side.
 */
namespace DiskCardGame;

public class TrapperTraderBattleSequencer : Part1BossBattleSequencer
{
	public override Opponent.Type BossType => Opponent.Type.TrapperTraderBoss;

	protected override StoryEvent DefeatedStoryEvent => StoryEvent.TrapperTraderDefeated;

	public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
	{
		EncounterData encounterData = base.BuildCustomEncounter(nodeData);
		EncounterBlueprintData encounterBlueprintData = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/TrapperTraderBossP1");
		encounterData.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(encounterBlueprintData, 15 + RunState.Run.difficultyModifier, false);
		EncounterData.StartCondition startCondition = new EncounterData.StartCondition();
		// Slots 0, 2 and 3 are filled, leaving opponent slot 1 empty at the start.
		startCondition.cardsInOpponentSlots[0] = CardLoader.GetCardByName("TrapFrog");
		startCondition.cardsInOpponentSlots[2] = CardLoader.GetCardByName("TrapFrog");
		startCondition.cardsInOpponentSlots[3] = CardLoader.GetCardByName("Trap");
		encounterData.startConditions.Add(startCondition);
		return encounterData;
	}
}
