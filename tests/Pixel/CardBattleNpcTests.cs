/*
 * LoadTown fills the save deck and loads the town with a challenger whose board theme and speaker
 * are fixed. Its setup callback can adjust the challenger further, and each invocation of
 * onDefeated increments defeatedCalls. Both tests register the battle scene before loading the
 * town. They then start the encounter, play the battle to its end through PixelBattle and wait for
 * the town to return. Finally they check the saved defeat and the reaction that runs in the
 * overworld afterwards.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// A pixel NPC who challenges the player: dialogue, the battle scene, the result kept in the
    /// save and the defeat reaction back in the overworld.
    /// </summary>
    public class CardBattleNpcTests : EngineTest
    {
        /// <summary>
        /// Assigned inside the load callback, so it refers to the challenger built for the current
        /// test.
        /// </summary>
        private CardBattleNPC npc;

        /// <summary>
        /// xUnit makes a fresh test-class instance per test, so this count starts at zero in each
        /// one.
        /// </summary>
        private int defeatedCalls;

        private PixelWorldScene LoadTown(System.Action<CardBattleNPC> setup = null)
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            SaveData.Data.deck.Cards.Clear();
            // Twenty copies of one card give the player a full deck for the battle.
            for (int i = 0; i < 20; i++)
            {
                SaveData.Data.deck.AddCard(CardLoader.GetCardByName("Angler_Fish_Good"));
            }
            return PixelWorldScene.Load("GBC_Town", s =>
            {
                npc = PixelWorldScene.MakeVolume<CardBattleNPC>("Challenger");
                npc.gameObject.AddComponent<ObjectSaveState>();
                Set(npc, "boardTheme", PixelBoardSpriteSetter.BoardTheme.Undead);
                Get<DialogueSpeaker>(npc, "speaker").ApplyParams(new DialogueSpeaker.Params { characterId = DialogueSpeaker.Character.Prospector, voiceSoundId = "voice" });
                // Custom setup runs before the listener is attached, so the listener sees the
                // final configuration.
                setup?.Invoke(npc);
                Get<UnityEngine.Events.UnityEvent>(npc, "onDefeated").AddListener(() => defeatedCalls++);
            });
        }

        [Fact]
        public void TalkingStartsABattleAndAWinComesBackAsTheDefeatReaction()
        {
            PixelBattleScene battleScene = PixelBattleScene.Register();
            PixelWorldScene town = LoadTown();
            EngineHost.RunFrame();

            town.Use(npc);
            town.RunUntil(() => SceneManager.GetActiveScene().name == PixelBattleScene.SCENE);
            PixelBattle battle = new PixelBattle { Scene = battleScene };
            battle.RunUntil(() => battleScene.Bell.Pressable);
            // The Undead board theme set in LoadTown shows up as the Undead_board sprite, and the
            // opponent speaks as the Prospector.
            Assert.Equal("Undead_board", Get<SpriteRenderer>(battleScene.SpriteSetter, "boardMain").sprite.name);
            Assert.Equal(DialogueSpeaker.Character.Prospector, ((PixelOpponent)battleScene.Turns.Opponent).DialogueSpeaker.Id);
            Assert.True(GBCEncounterManager.Instance.EncounterOccurring);
            // Starting the encounter counts one attempt in the save.
            Assert.Equal(1, SaveData.Data.npcAttempts);

            battle.PlayUntilEnded();
            // The town reload may take up to 300 frames; three more frames let the defeat reaction
            // run.
            EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "GBC_Town", 300);
            EngineHost.RunFrames(3);

            Assert.True(npc.Defeated);
            Assert.Equal(1, defeatedCalls);
            Assert.False(GBCEncounterManager.Instance.EncounterOccurring);
            Assert.False(npc.RunningSequence);
            // Reloading the town leaves the count at one, so the reaction does not replay for an
            // already-defeated challenger.
            SceneManager.LoadScene("GBC_Town");
            EngineHost.RunFrames(3);
            Assert.Equal(1, defeatedCalls);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TempleBossWinCompletesItsStoryEventAndShowsTheTemplesBeam()
        {
            PixelBattleScene battleScene = PixelBattleScene.Register();
            List<GameObject> glows = new List<GameObject>();
            PixelWorldScene town = LoadTown(x =>
            {
                // A temple boss of the Tech temple; its win is expected to complete
                // GBCPoeDefeated.
                Set(x, "templeBoss", true);
                Set(x, "temple", CardTemple.Tech);
                ShowBossDefeatedSequencer beam = new GameObject("BossDefeated").AddComponent<ShowBossDefeatedSequencer>();
                // Clearing first keeps the list at four glows, one per index, even if the callback
                // runs again.
                glows.Clear();
                for (int i = 0; i < 4; i++)
                {
                    GameObject glow = new GameObject("Glow" + i);
                    glow.SetActive(false);
                    glows.Add(glow);
                }
                Set(beam, "glowObjects", glows);
            });
            EngineHost.RunFrame();

            npc.TryStartEncounter();
            town.RunUntil(() => SceneManager.GetActiveScene().name == PixelBattleScene.SCENE);
            PixelBattle battle = new PixelBattle { Scene = battleScene };
            battle.RunUntil(() => battleScene.Bell.Pressable);
            battle.PlayUntilEnded();
            EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "GBC_Town", 300);
            // The story event is already complete when the town returns, before the beam sequence
            // finishes.
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.GBCPoeDefeated));
            EngineHost.RunSeconds(2.1f);

            // Glows are indexed by CardTemple value, so only the Tech entry lights. The player
            // object is hidden during the beam.
            Assert.True(glows[(int)CardTemple.Tech].activeSelf);
            Assert.False(glows[(int)CardTemple.Nature].activeSelf);
            Assert.False(town.Player.gameObject.activeSelf);
            // Four seconds later the camera is fading out and the challenger's sequence has ended.
            EngineHost.RunSeconds(4f);
            Assert.Equal("fade_out", Get<Animator>(GBC.CameraEffects.Instance, "fadeAnim").CurrentStateName);
            Assert.False(npc.RunningSequence);
            AssertNoEngineErrors();
        }
    }
}
