/*
 * Starts a Part 3 Telegrapher boss battle from an eight-Automaton deck and follows it through its
 * opening turns. It checks the Mole placed in opponent lane 2, the internet-access story event,
 * and two friend cards queued after the first bell, one displayed as "Friend 1". By turn 3, a
 * Mummy card has reached the hand.
 */
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Xunit;

namespace Tests.Bosses
{
    public class TelegrapherTests : EngineTest
    {
        [Fact]
        public void TelegrapherLogsInPlaysTheMoleQueuesFriendCardsAndHandsOverAMummyWhenNoCardArrives()
        {
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton", "Automaton");
            // With no rigged draws, the opening hand comes from the filled deck alone.
            Part3SaveData.Data.riggedDraws.Clear();
            Part3Table table = Part3Table.Build();
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.TelegrapherBoss), false);
            BossTable.Until(() => scene.PlayerCanAct);

            Assert.Equal("Mole_Telegrapher", scene.OpponentSlots[2].Card.Info.name);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.InternetAccessGranted));
            // A Shieldbot goes in every player slot before the first bell rings.
            foreach (CardSlot slot in scene.PlayerSlots)
            {
                scene.PutCard("Shieldbot", slot);
            }
            scene.RingBell();
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);
            // Exactly two queued cards carry the base friend-card name, and one of them is
            // displayed as "Friend 1".
            Assert.Equal(2, scene.Turns.Opponent.Queue.Count(c => c.Info.name == "!FRIENDCARD_BASE"));
            Assert.Contains(scene.Turns.Opponent.Queue, c => c.Info.DisplayedNameEnglish == "Friend 1");

            // A throwaway BossTable wraps the existing scene only to reach its turn-passing
            // helper. The stop condition requires both turn 3 and the player being able to act.
            new BossTable { Scene = scene }.PassTurnsUntil(() => scene.Turns.TurnNumber == 3 && scene.PlayerCanAct, 4);
            Assert.NotNull(scene.HandCard("Mummy_Telegrapher"));
            AssertNoEngineErrors();
        }
    }
}
