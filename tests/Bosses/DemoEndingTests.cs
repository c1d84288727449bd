/*
 * Beats the Prospector boss with one of the two demo flags set, then waits for that demo's end
 * scene. The Steam flag leads to Steam_Demo_Trailer and the BitSummit flag to Demo_End. The two
 * DamageOpponent calls are separated by a wait for one remaining life and the player's draw phase,
 * plus one draw.
 */
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Bosses
{
    public class DemoEndingTests : EngineTest
    {
        [Theory]
        [InlineData(true, false, "Steam_Demo_Trailer")]
        [InlineData(false, true, "Demo_End")]
        public void BeatingABossInADemoLoadsTheDemosEndScene(bool steam, bool bitSummit, string endScene)
        {
            ScriptDefines.STEAM_DEMO = steam;
            ScriptDefines.BITSUMMIT_DEMO = bitSummit;
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BossTable table = BossTable.Build();
            BattleScene scene = table.Scene;
            scene.StartBattle(BossTable.BossNode(Opponent.Type.ProspectorBoss), false);
            BossTable.Until(() => scene.PlayerCanAct);
            table.DamageOpponent();
            BossTable.Until(() => scene.Turns.Opponent.NumLives == 1 && scene.Turns.IsPlayerDrawPhase);
            scene.DrawFrom(scene.Pile);
            table.DamageOpponent();

            BossTable.Until(() => SceneManager.GetActiveScene().name == endScene);
            AssertNoEngineErrors();
        }
    }
}
