/*
 * Two tests on the wizard finale. The first plays a full duel started from a blueprint and a
 * sequencer name, then checks the shape of the opponent's turn plan after several turns. The
 * second builds a bare wizard-eye effect and checks how SetIntensity switches a hidden render
 * layer, the run's eye state and a fading audio source. Both end by asserting that the engine
 * logged no errors.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Battle;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

namespace Tests.Bosses
{
    public class WizardFinaleTests : EngineTest
    {
        /// <summary>
        /// The duel as the wizard's game flow starts it, on a table in the wizard's scene: the plan
        /// from "Magnificus_WizardBattle" at difficulty 10 and the "FinaleWizardBattleSequencer".
        /// </summary>
        [Fact]
        public void PastItsPlanTheWizardAlternatesEmptyTurnsWithTemplateTurns()
        {
            BossTable.LearnAllMechanics();
            BattleScene.SetDeck("Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel", "Squirrel");
            BattleScene scene = BattleScene.BuildScene("finale_magnificus");
            EncounterData encounter = new EncounterData();
            encounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Finale/Magnificus_WizardBattle"), 10);
            scene.Turns.StartGame(encounter, "FinaleWizardBattleSequencer");
            BossTable.Until(() => scene.PlayerCanAct);
            Assert.IsType<FinaleWizardBattleOpponent>(scene.Turns.Opponent);
            Assert.IsType<FinaleWizardBattleSequencer>(scene.Turns.SpecialSequencer);

            // Every card in a non-empty turn past the plan must have one of these names.
            List<string> templateCards = new List<string> { "OrangeMage", "RubyGolem", "JuniorSage", "MoxEmerald", "MoxRuby", "MoxSapphire" };
            // Every player slot holds a Boulder with a (0, 20) modification before any turn
            // passes, so no player slot is left empty.
            foreach (CardSlot slot in scene.PlayerSlots)
            {
                scene.PutCard("Boulder", slot, i => i.Mods.Add(new CardModificationInfo(0, 20)));
            }
            // TurnPlan is read through reflection because GetGetMethod(true) also returns a
            // non-public getter. The list is taken once, so the wait below only sees entries added
            // to this same list object.
            List<List<CardInfo>> plan = (List<List<CardInfo>>)typeof(Opponent).GetProperty("TurnPlan").GetGetMethod(true).Invoke(scene.Turns.Opponent, null);
            // Turns pass until the plan holds seven entries or the game ends, with 8 as the bound
            // given to PassTurnsUntil. If the game ends first, the next assert fails.
            new BossTable { Scene = scene }.PassTurnsUntil(() => plan.Count >= 7 || scene.Turns.GameEnded, 8);

            Assert.True(plan.Count >= 7);
            // From index 3 on, even turns must be empty and odd turns must hold template cards.
            // With seven entries, turns 3 and 5 are checked for cards and turns 4 and 6 for
            // emptiness.
            for (int turn = 3; turn < plan.Count; turn++)
            {
                if (turn % 2 == 0)
                {
                    Assert.Empty(plan[turn]);
                }
                else
                {
                    Assert.NotEmpty(plan[turn]);
                    Assert.All(plan[turn], c => Assert.Contains(c.name, templateCards));
                }
            }
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheWizardEyeShowsTheHiddenLayerAndFadesOutOverAHundredSeconds()
        {
            GameObject sprites = null;
            AudioSource audio = null;
            Camera camera = null;
            BossTable table = BossTable.Build(t =>
            {
                camera = t.CameraFx.gameObject.AddComponent<Camera>();
                // The test camera starts with the eye layer's bit cleared, so the effect itself
                // has to add it.
                camera.cullingMask &= ~(1 << LayerMask.NameToLayer(WizardEyeEffect.EYE_LAYER_NAME));
                BattleScene.SetField(t.CameraFx, "chromaticAberrationVolume", t.CameraFx.gameObject.AddComponent<PostProcessVolume>());
                WizardEyeEffect eye = BattleScene.Obj("WizardEye", Object.FindObjectOfType<ScreenEffectsLayer>().transform).AddComponent<WizardEyeEffect>();
                sprites = BattleScene.Obj("Sprites", eye.transform);
                BattleScene.Obj("Sprite", sprites.transform).AddComponent<SpriteRenderer>();
                sprites.SetActive(false);
                audio = eye.gameObject.AddComponent<AudioSource>();
                BattleScene.SetField(eye, "spritesParent", sprites);
                BattleScene.SetField(eye, "audioSource", audio);
            });
            // This is the bit mask for the eye layer, compared against the camera mask before and
            // after the effect turns on.
            int layer = 1 << LayerMask.NameToLayer(WizardEyeEffect.EYE_LAYER_NAME);
            Assert.Equal(0, camera.cullingMask & layer);
            // Zero intensity with zero duration is expected to keep the run's eye state Normal.
            Singleton<UIManager>.Instance.Effects.GetEffect<WizardEyeEffect>().SetIntensity(0f, 0f);
            Assert.Equal(EyeballState.Normal, RunState.Run.eyeState);

            Singleton<UIManager>.Instance.Effects.GetEffect<WizardEyeEffect>().SetIntensity(1f, 0f);
            Assert.True(sprites.activeSelf);
            Assert.Equal(layer, camera.cullingMask & layer);
            Assert.Equal(EyeballState.Wizard, RunState.Run.eyeState);
            // After 50 seconds the volume sits partway down, between 0.2 and 0.4. After 51 more
            // seconds, 101 in all, it reaches zero to three decimals.
            EngineHost.RunSeconds(50f);
            Assert.InRange(audio.volume, 0.2f, 0.4f);
            EngineHost.RunSeconds(51f);
            Assert.Equal(0f, audio.volume, 3);
            AssertNoEngineErrors();
        }
    }
}
