using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests.Pixel
{
    public class ScratchTests : EngineTest
    {
        private readonly ITestOutputHelper output;
        public ScratchTests(ITestOutputHelper output) { this.output = output; }

        [Fact]
        public void Scratch()
        {
            EncounterData encounter = new EncounterData();
            EncounterData.StartCondition start = new EncounterData.StartCondition();
            start.cardsInOpponentQueue[0] = CardLoader.GetCardByName("Stoat");
            start.cardsInOpponentSlots[0] = CardLoader.GetCardByName("Squirrel");
            encounter.startConditions.Add(start);
            PixelBattle battle = PixelBattle.Start("Angler_Fish_Good", encounter);
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[0]);
            output.WriteLine($"opp slot {battle.Scene.OpponentSlots[0].Card?.Info.name} queue {battle.Scene.Turns.Opponent.Queue.Count} {battle.Scene.Turns.Opponent.Queue[0].QueuedSlot == battle.Scene.OpponentSlots[0]}");
            battle.Click(battle.Scene.Bell);
            for (int i = 0; i < 40; i++) {
                EngineHost.RunFrames(10);
                output.WriteLine($"{Time.frameCount} phase {battle.Scene.Turns.PlayerPhase} turn {battle.Scene.Turns.IsPlayerTurn} opp {battle.Scene.OpponentSlots[0].Card?.Info.name} q {battle.Scene.Turns.Opponent.Queue[0].Health} text {battle.TextShown} life {battle.Scene.Life.Balance}");
            }
        }
    }
}
