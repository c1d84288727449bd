/*
 * Checks the saved progress records and the small helpers built on them: what the player has
 * learned, completed story events and the achievements they unlock, conditions, nodes and prefabs
 * that depend on those events, chapter presets, saving on scene start, seeded random numbers and a
 * card rendering fixture. Most tests change a record through its static API and then read that
 * record, or another one, back.
 */
using System.Collections.Generic;
using System.IO;
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    public class SaveDataTests : EngineTest
    {
        /// <summary>
        /// Flying already counts as learned at the start and Bones does not. Teaching Bones twice
        /// must still leave exactly one learned mechanic, and teaching Flying again must keep the
        /// learned ability count at 1.
        /// </summary>
        [Fact]
        public void LearningIsRecordedOnceAndANewSaveKnowsFlying()
        {
            Assert.True(ProgressionData.LearnedAbility(Ability.Flying));
            Assert.False(ProgressionData.LearnedMechanic(MechanicsConcept.Bones));

            ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            ProgressionData.SetMechanicLearned(MechanicsConcept.Bones);
            ProgressionData.SetAbilityLearned(Ability.Flying);

            Assert.Single(ProgressionData.Data.learnedMechanics);
            Assert.Equal(1, ProgressionData.NumLearnedAbilities);
        }

        /// <summary>
        /// A card built here with no learning record: the Vanilla row counts as learned at once,
        /// the Advanced row only after SetCardLearned.
        /// </summary>
        [Theory]
        [InlineData(CardComplexity.Vanilla, true)]
        [InlineData(CardComplexity.Advanced, false)]
        public void OnlyVanillaCardsCountAsLearnedWithoutBeingTaught(CardComplexity complexity, bool learned)
        {
            CardInfo info = ScriptableObject.CreateInstance<CardInfo>();
            info.name = "Mantis";
            info.cardComplexity = complexity;
            Assert.Equal(learned, ProgressionData.LearnedCard(info));

            ProgressionData.SetCardLearned(info);

            Assert.True(ProgressionData.LearnedCard(info));
        }

        /// <summary>
        /// After the cabin scene loads, both events go into the run's completed list in call order,
        /// and STORY_PROGRESS_3 is the only achievement unlocked. Erasing an event removes it from
        /// the completed set but keeps its achievement. The file read back holds only
        /// WolfCageBroken, the event completed with true as second argument, not SafeOpened.
        /// </summary>
        [Fact]
        public void CompletingAStoryEventRecordsItInTheRunSavesAndUnlocksItsAchievement()
        {
            SceneManager.LoadScene("Part1_Cabin");
            StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken, true);
            StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);

            Assert.Equal(new[] { StoryEvent.WolfCageBroken, StoryEvent.SafeOpened }, RunState.Run.storyEventsCompleted);
            Assert.Equal(new[] { Achievement.STORY_PROGRESS_3 }, SaveManager.SaveFile.unlockedAchievements);

            StoryEventsData.EraseEvent(StoryEvent.WolfCageBroken);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.WolfCageBroken));
            Assert.Contains(Achievement.STORY_PROGRESS_3, SaveManager.SaveFile.unlockedAchievements);

            SaveManager.LoadFromFile();
            Assert.Equal(new[] { StoryEvent.WolfCageBroken }, SaveManager.SaveFile.storyEvents.completedEvents);
        }

        /// <summary>
        /// Walks every StoryEvent value; an event whose mapping gives NUM_ACHIEVEMENTS is treated
        /// as having no achievement. Nineteen events map, each to a different achievement, out of
        /// 30 achievement values.
        /// </summary>
        [Fact]
        public void NineteenStoryEventsEachUnlockTheirOwnAchievement()
        {
            List<Achievement> mapped = new List<Achievement>();
            foreach (StoryEvent storyEvent in System.Enum.GetValues(typeof(StoryEvent)))
            {
                Achievement achievement = StoryEventsData.GetAchievementForEvent(storyEvent);
                if (achievement != Achievement.NUM_ACHIEVEMENTS)
                {
                    Assert.DoesNotContain(achievement, mapped);
                    mapped.Add(achievement);
                }
            }
            Assert.Equal(19, mapped.Count);
            Assert.Equal(30, (int)Achievement.NUM_ACHIEVEMENTS);
        }

        /// <summary>
        /// The condition is met when the event's completed state equals metIfEventCompleted. For
        /// example, with metIfCompleted false and the event not completed, the condition is met.
        /// </summary>
        [Theory]
        [InlineData(true, false, false)]
        [InlineData(true, true, true)]
        [InlineData(false, false, true)]
        [InlineData(false, true, false)]
        public void AStoryConditionHoldsWhenTheEventMatchesItsWish(bool metIfCompleted, bool completed, bool met)
        {
            StoryEventCondition condition = new StoryEventCondition { metIfEventCompleted = metIfCompleted, storyEvent = StoryEvent.SafeOpened };
            if (completed)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);
            }

            Assert.Equal(met, condition.IsMet());
        }

        [Fact]
        public void AStoryEventNodeInTheConceptTreeNeedsItsEvent()
        {
            StoryEventNode node = ScriptableObject.CreateInstance<StoryEventNode>();
            node.storyEvent = StoryEvent.SafeOpened;
            Assert.False(node.IsSatisfied());

            StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);

            Assert.True(node.IsSatisfied());
        }

        /// <summary>
        /// Alternates are matched by list index: SafeOpened to first, WolfCageBroken to second.
        /// With neither event completed, the prefab itself is returned. With WolfCageBroken
        /// completed before SafeOpened, the result is second, the prefab paired with
        /// WolfCageBroken.
        /// </summary>
        [Fact]
        public void ThePrefabForTheLastCompletedStoryEventIsUsed()
        {
            GameObject first = new GameObject("AfterSafe");
            GameObject second = new GameObject("AfterCage");
            GameObject prefab = new GameObject("Default");
            StoryEventAlternatePrefabs alternates = prefab.AddComponent<StoryEventAlternatePrefabs>();
            Set(alternates, "storyEvents", new List<StoryEvent> { StoryEvent.SafeOpened, StoryEvent.WolfCageBroken });
            Set(alternates, "alternatePrefabs", new List<GameObject> { first, second });
            // The default object becomes a prefab before the first query, and that same object is
            // expected back.
            EngineHost.MakePrefab(prefab);
            Assert.Same(prefab, alternates.GetAlternatePrefab());

            StoryEventsData.SetEventCompleted(StoryEvent.WolfCageBroken);
            StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);

            Assert.Same(second, alternates.GetAlternatePrefab());
        }

        /// <summary>
        /// Each row's phase sets the save's current scene and the flags of earlier phases: the
        /// tutorial event and Bones are set from PostTutorial on, while Part 2 completion and one
        /// completed GBC ambition appear only at Part2Completed.
        /// </summary>
        [Theory]
        [InlineData(GameProgressConfig.GamePhase.Tutorial1, "Part1_Cabin", false, false)]
        [InlineData(GameProgressConfig.GamePhase.PostTutorial, "Part1_Cabin", true, false)]
        [InlineData(GameProgressConfig.GamePhase.Part1Completed, "GBC_Starting_Island", true, false)]
        [InlineData(GameProgressConfig.GamePhase.Part2Completed, "Part3_Cabin", true, true)]
        public void AChapterPresetSetsTheProgressOfEveryEarlierPhase(GameProgressConfig.GamePhase phase, string scene, bool tutorialDone, bool part2Done)
        {
            GameProgressConfig.SetPhase(phase);

            SaveFile save = SaveManager.SaveFile;
            Assert.Equal(scene, save.currentScene);
            Assert.Equal(tutorialDone, StoryEventsData.EventCompleted(StoryEvent.TutorialRunCompleted));
            Assert.Equal(tutorialDone, ProgressionData.LearnedMechanic(MechanicsConcept.Bones));
            Assert.Equal(part2Done, StoryEventsData.EventCompleted(StoryEvent.Part2Completed));
            // Counts completed ambitions as four minus the uncompleted ones; for example, one
            // completed leaves three uncompleted, and 4 - 3 = 1.
            int ambitions = new[] { StoryEvent.GBCUndeadAmbition, StoryEvent.GBCNatureAmbition, StoryEvent.GBCTechAmbition, StoryEvent.GBCWizardAmbition }.Length
                - System.Array.FindAll(new[] { StoryEvent.GBCUndeadAmbition, StoryEvent.GBCNatureAmbition, StoryEvent.GBCTechAmbition, StoryEvent.GBCWizardAmbition }, e => !StoryEventsData.EventCompleted(e)).Length;
            Assert.Equal(part2Done ? 1 : 0, ambitions);
        }

        /// <summary>
        /// UnlockAll starts in the Part 1 cabin, yet it marks Canvas defeated, teaches even a
        /// talking card variant and places the Part 3 player at the finale chapter select world.
        /// </summary>
        [Fact]
        public void TheUnlockAllPresetTeachesEveryCardAndEndsAfterPart3()
        {
            GameProgressConfig.SetPhase(GameProgressConfig.GamePhase.UnlockAll);

            Assert.Equal("Part1_Cabin", SaveManager.SaveFile.currentScene);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CanvasDefeated));
            Assert.Contains("Stinkbug_Talking", ProgressionData.Data.learnedCards);
            Assert.Equal("!FINALE_CHAPTER_SELECT", SaveManager.SaveFile.part3Data.playerPos.worldId);
        }

        /// <summary>
        /// A SaveOnStart made in the Part1_Sanctum scene writes the save within one frame; reading
        /// the file back confirms the scene it wrote.
        /// </summary>
        [Fact]
        public void SaveOnStartSavesTheSceneItStartsIn()
        {
            SceneManager.LoadScene("Part1_Sanctum");
            Make<SaveOnStart>();
            EngineHost.RunFrame();

            SaveManager.LoadFromFile();
            Assert.Equal("Part1_Sanctum", SaveManager.SaveFile.currentScene);
        }

        /// <summary>
        /// The global generator is seeded with 7, its first value is noted, and it is reseeded with
        /// 7. SeededRandom calls with seed 42 must repeat and must not advance the global sequence,
        /// so the next Random.value still equals the noted one. Bool(42) must agree with Value(42)
        /// &gt; 0.5.
        /// </summary>
        [Fact]
        public void SeededRandomRepeatsForASeedAndLeavesTheGlobalSequenceAlone()
        {
            Random.InitState(7);
            float expected = Random.value;
            Random.InitState(7);

            int first = SeededRandom.Range(0, 1000, 42);
            bool coin = SeededRandom.Bool(42);

            Assert.Equal(first, SeededRandom.Range(0, 1000, 42));
            Assert.Equal(coin, SeededRandom.Value(42) > 0.5f);
            Assert.Equal(expected, Random.value);
        }

        /// <summary>
        /// Both cards start as Squirrel. The fixture must swap in Stoat and Wolf by list position,
        /// not before 1.9 s but by 2.1 s.
        /// </summary>
        [Fact]
        public void TheCardRenderingFixtureGivesEachCardItsInfoAfterTwoSeconds()
        {
            CardInfo stoat = CardLoader.GetCardByName("Stoat");
            CardInfo wolf = CardLoader.GetCardByName("Wolf");
            CardInfo squirrel = CardLoader.GetCardByName("Squirrel");
            PlayableCard first = Make<PlayableCard>("Card1");
            PlayableCard second = Make<PlayableCard>("Card2");
            first.SetInfo(squirrel);
            second.SetInfo(squirrel);
            Make<TestCardRendering>(setup: t =>
            {
                Set(t, "playableCards", new List<PlayableCard> { first, second });
                Set(t, "infos", new List<CardInfo> { stoat, wolf });
            });

            EngineHost.RunSeconds(1.9f);
            Assert.Same(squirrel, first.Info);
            EngineHost.RunSeconds(0.2f);

            Assert.Same(stoat, first.Info);
            Assert.Same(wolf, second.Info);
            AssertNoEngineErrors();
        }
    }
}
