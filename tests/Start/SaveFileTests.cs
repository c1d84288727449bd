using System.IO;
using DiskCardGame;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Start
{
    public class SaveFileTests : EngineTest
    {
        private static void ForgetLoadedSave()
        {
            SetStatic(typeof(SaveManager), "saveFile", null);
        }

        [Theory]
        [InlineData("")]
        [InlineData("not a save file")]
        public void ADamagedSaveFileShowsTheCorruptedSaveMessageOnlyOnce(string contents)
        {
            File.WriteAllText(SaveManager.SaveFilePath, contents);
            ForgetLoadedSave();

            Assert.Null(SaveManager.SaveFile);
            Assert.Equal("CorruptedSaveMessage", SceneManager.GetActiveScene().name);

            SceneLoader.Load("Start");
            Assert.Null(SaveManager.SaveFile);
            Assert.Equal("Start", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void ASaveWhoseRepairFailsReadsAsNoSaveWithoutTheMessage()
        {
            File.WriteAllText(SaveManager.SaveFilePath, "{}");
            ForgetLoadedSave();

            Assert.Null(SaveManager.SaveFile);
            Assert.NotEqual("CorruptedSaveMessage", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void LoadingAnOlderSaveFillsInTheFieldsItLacks()
        {
            SaveManager.SaveFile.gbcData.collection.AddCard(CardLoader.GetCardByName("Stoat"));
            StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted);
            StoryEventsData.SetEventCompleted(StoryEvent.SafeOpened);
            SaveManager.SaveFile.NewPart1Run();
            JObject json = JObject.Parse(File.ReadAllText(SaveManager.SaveFilePath));
            json.Remove("gbcCardsCollected");
            json.Remove("unlockedAchievements");
            json.Remove("sliderTrackStates");
            json.Remove("oilPaintingState");
            File.WriteAllText(SaveManager.SaveFilePath, json.ToString());

            SaveManager.LoadFromFile();

            SaveFile save = SaveManager.SaveFile;
            Assert.Equal(new[] { "Stoat" }, save.gbcCardsCollected);
            Assert.Equal(new[] { Achievement.STORY_PROGRESS_1 }, save.unlockedAchievements);
            Assert.Empty(save.sliderTrackStates);
            Assert.Equal(4, save.oilPaintingState.puzzleSolution.Count);
            Assert.Null(save.pastRuns[0].map);
        }

        [Theory]
        [InlineData(1.4f, "LAST SAVED 1 SECOND AGO")]
        [InlineData(45.6f, "LAST SAVED 46 SECONDS AGO")]
        [InlineData(90f, "LAST SAVED 1 MINUTE AGO")]
        [InlineData(150f, "LAST SAVED 2 MINUTES AGO")]
        public void TheLastSavedLabelCountsSecondsThenMinutes(float secondsSinceSave, string label)
        {
            SaveManager.SaveToFile(false);
            EngineHost.RunSeconds(secondsSinceSave);

            Assert.Equal(label, SaveManager.GetTimeSinceLastSaveString());
        }

        [Fact]
        public void ANewSaveStartsInTheCabinWithTheFourPresetDeathCards()
        {
            SaveManager.CreateNewSaveFile();

            SaveFile save = SaveManager.SaveFile;
            Assert.Equal("Part1_Cabin", save.currentScene);
            Assert.Equal(new[] { "Ambrose", "Tamsin", "Osric", "Volkov" }, save.deathCardMods.ConvertAll(m => m.nameReplacement));
            CardModificationInfo ambrose = save.deathCardMods[0];
            Assert.Equal(new[] { 1, 3 }, new[] { ambrose.attackAdjustment, ambrose.healthAdjustment });
            Assert.Equal(new[] { Ability.Deathtouch }, ambrose.abilities);
            Assert.False(File.Exists(SaveManager.SaveFilePath));
        }

        [Fact]
        public void ADeathCardWhoseNameIsInTheDeckCannotBeChosen()
        {
            SaveFile save = SaveManager.SaveFile;
            RunState.Run.playerDeck.AddCard(CardLoader.CreateDeathCard(save.deathCardMods[1]));

            Assert.Equal(new[] { "Ambrose", "Osric", "Volkov" }, save.GetChoosableDeathcardMods().ConvertAll(m => m.nameReplacement));
            Assert.Equal(4, save.deathCardMods.Count);
        }

        [Theory]
        [InlineData(3, 4)]
        [InlineData(4, 4)]
        [InlineData(0, 0)]
        public void ANewRunArchivesTheOldOneAndMovesOddCandleProgressOn(int candlesBefore, int candlesAfter)
        {
            SaveFile save = SaveManager.SaveFile;
            save.wallCandlesProgress = candlesBefore;
            RunState oldRun = save.currentRun;
            save.currentScene = "Part1_Sanctum";

            save.NewPart1Run();

            Assert.Equal(candlesAfter, save.wallCandlesProgress);
            Assert.Same(oldRun, save.LastRun);
            Assert.NotSame(oldRun, save.currentRun);
            Assert.Equal(2, save.oilPaintingState.puzzleSolution.FindAll(card => card != null).Count);
            SaveManager.LoadFromFile();
            Assert.Single(SaveManager.SaveFile.pastRuns);
            Assert.Equal("Part1_Cabin", SaveManager.SaveFile.currentScene);
        }

        [Fact]
        public void ResettingTheGBCSaveErasesOnlyItsStoryEvents()
        {
            SaveFile save = SaveManager.SaveFile;
            save.gbcData.currency = 30;
            StoryEventsData.SetEventCompleted(StoryEvent.GBCLeshyDefeated);
            StoryEventsData.SetEventCompleted(StoryEvent.Part2Completed);
            StoryEventsData.SetEventCompleted(StoryEvent.StartScreenNewGameUsed);

            save.ResetGBCSaveData();

            Assert.Equal(0, save.gbcData.currency);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.GBCLeshyDefeated));
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.Part2Completed));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.StartScreenNewGameUsedAgain));
        }

        [Theory]
        [InlineData("Part1_Cabin", 3105)]
        [InlineData("Part3_Cabin", 1007)]
        [InlineData("GBC_Starting_Island", 1004)]
        [InlineData("Grimora_Cabin", 3105)]
        public void TheSeedFollowsThePartNamedByTheActiveScene(string scene, int seed)
        {
            SaveFile save = SaveManager.SaveFile;
            save.randomSeed = 1000;
            save.pastRuns.Add(new RunState());
            save.pastRuns.Add(new RunState());
            RunState.Run.regionTier = 1;
            RunState.Run.currentNodeId = 5;
            save.part3Data.nodesActivated = 7;
            save.gbcData.packsOpened = 4;
            SceneManager.LoadScene(scene);

            Assert.Equal(seed, save.GetCurrentRandomSeed());
        }

        [Theory]
        [InlineData("Part1_Cabin", false, false)]
        [InlineData("Part3_Cabin", true, false)]
        [InlineData("Grimora_Finale", false, true)]
        public void TheDeckFollowsThePartNamedByTheActiveScene(string scene, bool part3Deck, bool grimoraDeck)
        {
            SaveFile save = SaveManager.SaveFile;
            SceneManager.LoadScene(scene);

            Assert.Equal(part3Deck, save.CurrentDeck == save.part3Data.deck);
            Assert.Equal(grimoraDeck, save.CurrentDeck == save.grimoraData.deck);
            Assert.Equal(!part3Deck && !grimoraDeck, save.CurrentDeck == RunState.Run.playerDeck);
        }

        [Fact]
        public void TheAvatarComesFromTheRunInPart1AndFromTheGBCSaveElsewhere()
        {
            SaveFile save = SaveManager.SaveFile;
            RunState.Run.playerAvatarHead = CompositeFigurine.FigurineType.Wildling;
            save.gbcData.playerAvatarHead = CompositeFigurine.FigurineType.Chief;
            SceneManager.LoadScene("Part1_Cabin");
            Assert.False(save.MalePlayerAvatar);

            SceneManager.LoadScene("GBC_Starting_Island");
            Assert.True(save.MalePlayerAvatar);
        }

        [Fact]
        public void CollectingTheNinetySixthDistinctGBCCardUnlocksTheAchievement()
        {
            SaveFile save = SaveManager.SaveFile;
            for (int i = 0; i < 94; i++)
            {
                save.gbcCardsCollected.Add("Card" + i);
            }
            CardInfo stoat = CardLoader.GetCardByName("Stoat");
            save.CollectGBCCard(stoat);
            save.CollectGBCCard(stoat);
            Assert.Equal(2, save.gbcData.collection.Cards.Count);
            Assert.DoesNotContain(Achievement.PART2_SPECIAL1, save.unlockedAchievements);

            save.CollectGBCCard(CardLoader.GetCardByName("Wolf"));

            Assert.Contains(Achievement.PART2_SPECIAL1, save.unlockedAchievements);
            Assert.Contains("PART2_SPECIAL1", Galaxy.Api.GalaxyInstance.Stats().StoredAchievements);
        }
    }
}
