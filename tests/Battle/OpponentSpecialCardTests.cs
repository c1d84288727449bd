/*
 * Covers two opponent-specific cards: the moon on Leshy's last life, and a Part 3 bounty hunter
 * that arrives through the opponent queue. The first test uses the boss-table fixture to take
 * Leshy down two lives, empties both piles, and rings the bell. The second builds a Part 3 cabin
 * scene with a hand-made turn plan and waits for the hunter's intro line to appear in the text
 * box.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Bosses;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class OpponentSpecialCardTests : EngineTest
    {
        [Fact]
        public void AgainstLeshysLastLifeEmptyPilesGiveTheMoonOneMoreAttackInsteadOfStarvation()
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build();
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.LeshyBoss, 20), false);
            BossTable.Until(() => scene.PlayerCanAct);
            // Each DamageOpponent is followed by a wait until the opponent has lost that life and
            // the player is back in the draw phase, then by a draw from the main pile. Two such
            // rounds leave Leshy on his last life.
            table.DamageOpponent();
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 2 && scene.Turns.IsPlayerDrawPhase);
            scene.DrawFrom(scene.Pile);
            table.DamageOpponent();
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);
            scene.DrawFrom(scene.Pile);
            // Empties the main deck first and then the side deck, so the next turn starts with
            // nothing left to draw. This is the case where the test expects the moon to gain
            // attack rather than a Starvation card to appear.
            while (scene.Piles.Deck.CardsInDeck > 0 || scene.Piles.SideDeck.CardsInDeck > 0)
            {
                (scene.Piles.Deck.CardsInDeck > 0 ? scene.Piles.Deck : scene.Piles.SideDeck).Draw();
            }
            // The moon is read from the first opponent slot and its attack is saved so the check
            // below is relative; for example, 3 before the bell must read 4 afterwards.
            PlayableCard moon = scene.OpponentSlots[0].Card;
            int attack = moon.Attack;

            scene.RingBell();
            // Waits for either the player's next chance to act or the end of the game, so the wait
            // also stops if the battle ends.
            BossTable.Until(() => scene.PlayerCanAct || scene.Turns.GameEnded);

            Assert.Equal(attack + 1, moon.Attack);
            Assert.DoesNotContain(scene.OpponentSlots, s => s.Card != null && s.Card.Info.name == "Starvation");
            AssertNoEngineErrors();
        }

        [Fact]
        public void ABountyHunterQueuedByTheOpponentSpeaksItsIntroLine()
        {
            // Part 3 setup: four Automatons, no rigged draws, queue and bounty mechanics learned,
            // a bounty of 45, and three battles since the last hunter.
            BattleScene.FillDeck(Part3SaveData.Data.deck, "Automaton", "Automaton", "Automaton", "Automaton");
            Part3SaveData.Data.riggedDraws.Clear();
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            ProgressionData.SetMechanicLearned(MechanicsConcept.Part3Bounty);
            Part3SaveData.Data.bounty = 45;
            Part3SaveData.Data.battlesSinceBountyHunter = 3;
            BattleScene scene = BattleScene.BuildScene("Part3_Cabin");
            EncounterData encounter = new EncounterData();
            // Plan entry 0 is empty and entry 1 holds a LeapBot, so the opponent plans no card for
            // the first turn.
            encounter.opponentTurnPlan.Add(new List<CardInfo>());
            encounter.opponentTurnPlan.Add(new List<CardInfo> { CardLoader.GetCardByName("LeapBot") });
            scene.Turns.StartGame(encounter);
            scene.RunUntilMainPhase();

            scene.RingBell();
            // The dialogue's Text component is held in the private textMesh field, so it is read
            // with Get. RunUntil polls the condition under a cap of 3000 and reports whether the
            // line appeared.
            UnityEngine.UI.Text shown = Get<UnityEngine.UI.Text>(scene.Text, "textMesh");
            // The Part 3 text box shows lines in capitals.
            Assert.True(scene.RunUntil(() => scene.Text.Displaying && shown.text == "A BOUNTY HUNTER HAS COME FOR THE PRICE ON YOUR HEAD.", 3000));
            // The hunter is found in the opponent's queue by card name, and its BountyHunter
            // component shows it was built as a hunter.
            PlayableCard hunter = scene.Turns.Opponent.Queue.Find(c => c.Info.name == "!BOUNTYHUNTER_BASE");
            Assert.NotNull(hunter.GetComponent<BountyHunter>());
            AssertNoEngineErrors();
        }
    }
}
