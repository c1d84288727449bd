/*
 * Runs the woodcarver boss from a boss node. It checks that the totem eye lights burn only during
 * the opponent's turn, and that losing a life swaps in the second-phase blueprint, whose queue
 * again opens with a Stump.
 */
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class WoodcarverTests : EngineTest
    {
        [Fact]
        public void TotemEyesLightForTheOpponentsTurnAndPhaseTwoQueuesTheSecondBlueprint()
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build();
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.WoodcarverBoss), false);
            BossTable.Until(() => scene.PlayerCanAct);
            Assert.Equal("Stump", scene.Turns.Opponent.Queue[0].Info.name);
            // The eyes are the lights whose parent name starts with WoodcarverTableEffects. Only
            // eyes[0] is tracked through the turn.
            Light[] eyes = Object.FindObjectsOfType<Light>().Where(l => l.transform.parent != null && l.transform.parent.name.StartsWith("WoodcarverTableEffects")).ToArray();
            Assert.NotEmpty(eyes);
            Assert.All(eyes, l => Assert.False(l.enabled));

            scene.RingBell();
            BossTable.Until(() => !scene.Turns.IsPlayerTurn && eyes[0].enabled);
            BossTable.Until(() => scene.Turns.IsPlayerDrawPhase);
            Assert.False(eyes[0].enabled);

            scene.DrawFrom(scene.Pile);
            // Grizzlies go only where both the player slot and the slot across from it are empty.
            // The wait after the bell then expects the opponent to be down to one life.
            foreach (CardSlot slot in scene.PlayerSlots.FindAll(s => s.Card == null && s.opposingSlot.Card == null))
            {
                scene.PutCard("Grizzly", slot);
            }
            scene.RingBell();
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);

            Assert.Equal("WoodcarverBossP2", scene.Turns.Opponent.Blueprint.name);
            Assert.Equal("Stump", scene.Turns.Opponent.Queue[0].Info.name);
            AssertNoEngineErrors();
        }
    }
}
