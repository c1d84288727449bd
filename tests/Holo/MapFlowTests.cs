/*
 * Drives the Part 3 map scene through running out of lives, lost battles, bloodstains, power-off
 * events, a deleted file and light colours, then checks save data, animator states and the current
 * area. Each test seeds Part3SaveData.Data before LoadPart3Scene, so the scene starts from those
 * values. Later steps advance the engine with EngineHost.RunSeconds or RunUntil before asserting.
 * Tests that check persisted values call SaveManager.LoadFromFile first, so they read what was
 * written to the save and not only what is in memory. Every test except the colour test ends with
 * AssertNoEngineErrors.
 */
using System.IO;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class MapFlowTests : HoloTest
    {
        [Fact]
        public void WithNoLivesLeftTheDroneCarriesTheMarkerToTheCheckpointAndTheCurrencyStaysBehind()
        {
            // The player starts at grid (2, 1) with zero lives and 7 currency. The asserts expect
            // the map back at row 0 with one life restored and currency 0, and the 7 moved into a
            // bloodstain at row 1.
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("StartingArea", 2, 1);
            Part3SaveData.Data.playerLives = 0;
            Part3SaveData.Data.currency = 7;

            LoadPart3Scene();

            Assert.Equal(0, Areas.CurrentArea.GridY);
            // The drone drop-off state in the marker's played states is the sign that the marker
            // was carried rather than walked.
            Assert.Contains("drone_dropoff", Get<Animator>(Marker, "anim").PlayedStates);
            Assert.Equal(1, Part3SaveData.Data.playerLives);
            Assert.Equal(0, Part3SaveData.Data.currency);
            // Reloading from file shows that the bloodstain amount and row were saved, not just
            // set in memory.
            SaveManager.LoadFromFile();
            Assert.Equal(7, Part3SaveData.Data.bloodstainCurrency);
            Assert.Equal(1, Part3SaveData.Data.bloodstainPos.gridY);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Runs once for a normal opponent and once for the boss. Both cost the life, but only the
        /// normal loss moves the 7 currency into a bloodstain.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ALostBattleCostsTheLifeButOnlyANormalLossLeavesTheCurrencyBehind(bool toBoss)
        {
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("StartingArea", 2, 1);
            Part3SaveData.Data.currency = 7;
            LoadPart3Scene(() =>
            {
                // The lost-battle sequence is given a table effects manager with a table transform
                // and a dust particle system, built before the scene loads.
                TableVisualEffectsManager table = new GameObject("TableVisualEffectsManager").AddComponent<TableVisualEffectsManager>();
                Set(table, "table", Child(table.gameObject, "Table").transform);
                Set(table, "dustParticles", Child(table.gameObject, "Dust").AddComponent<ParticleSystem>());
            });
            Opponent opponent = toBoss ? (Opponent)Make<ArchivistBossOpponent>("Opponent") : Make<Part3Opponent>("Opponent");

            // After 1.5 seconds the life is already spent. Switching to the map state then runs
            // until lives read 1 and no transition is in progress, with 1200 as RunUntil's limit.
            Flow.StartCoroutine(Flow.PlayerLostBattleSequence(opponent));
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(0, Part3SaveData.Data.playerLives);
            Flow.TransitionToGameState(GameState.Map);
            Assert.True(EngineHost.RunUntil(() => Part3SaveData.Data.playerLives == 1 && !Flow.Transitioning, 1200));

            Assert.Equal(0, Areas.CurrentArea.GridY);
            // A boss loss keeps currency at 7 and leaves no bloodstain position. A normal loss
            // drops currency to 0 and sets a bloodstain position.
            Assert.Equal(toBoss ? 7 : 0, Part3SaveData.Data.currency);
            Assert.Equal(toBoss, Part3SaveData.Data.bloodstainPos == null);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheBloodstainWaitsInItsCellAndClickingItReturnsTheCurrency()
        {
            // The stain holds 5 and the player holds 2. The area loaded first has no stain, moving
            // south to row 1 shows it, and clicking it gives 2 + 5 = 7.
            Part3SaveData.Data.bloodstainPos = new Part3SaveData.WorldPosition("StartingArea", 2, 1);
            Part3SaveData.Data.bloodstainCurrency = 5;
            Part3SaveData.Data.currency = 2;
            LoadPart3Scene();
            Assert.Null(Areas.CurrentArea.GetComponentInChildren<HoloMapBloodstainInteractable>());

            Click(DirectionNode(LookDirection.South));
            // The wait's result is not asserted; the stain lookup below fails if row 1 was never
            // reached.
            EngineHost.RunUntil(() => !Areas.MovingAreas && Areas.CurrentArea.GridY == 1, 600);
            HoloMapBloodstainInteractable stain = Areas.CurrentArea.GetComponentInChildren<HoloMapBloodstainInteractable>();
            Click(stain);
            // A cleared bloodstainPos marks the end of the pickup.
            EngineHost.RunUntil(() => Part3SaveData.Data.bloodstainPos == null, 600);

            Assert.Equal(7, Part3SaveData.Data.currency);
            Assert.Equal(0, Part3SaveData.Data.bloodstainCurrency);
            // Besides moving the currency, the pickup empties the stored amount and hides the
            // clicked stain.
            Assert.False(stain.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Either story event counts as powered off: the map loads with no current area, a hidden
        /// marker and the Map_Drop animation.
        /// </summary>
        [Theory]
        [InlineData(StoryEvent.HoloMapOutOfPower)]
        [InlineData(StoryEvent.DredgingRoomUnlocked)]
        public void WhilePoweredOffTheMapDropsWithoutAnArea(StoryEvent powerOffEvent)
        {
            StoryEventsData.SetEventCompleted(powerOffEvent, false, false);

            LoadPart3Scene();

            Assert.Null(Areas.CurrentArea);
            Assert.False(Marker.gameObject.activeSelf);
            Assert.Equal("Map_Drop", Get<Animator>(Map, "mapAnim").CurrentStateName);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AFileDeletedSinceTheLastVisitIsNoticedOnceAndUnlocksTheAchievement()
        {
            // The saved path points at a temp-folder file that the test never creates. On load,
            // the file is treated as deleted, so the story event completes and the achievement is
            // added to the save file.
            Part3SaveData.Data.deletedFilePath = Path.Combine(Path.GetTempPath(), "cardgame-tests", "gone.file");

            LoadPart3Scene();

            Assert.True(StoryEventsData.EventCompleted(StoryEvent.PlayerDeletedArchivistFile));
            Assert.Contains(Achievement.PART3_SPECIAL3, SaveManager.SaveFile.unlockedAchievements);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MapColoursAreRedInBattleBlueOnceTheCheckpointIsReachedElseTheAreaColours()
        {
            // On NorthNeutralPath (1, 1) the hanging light is red in battle, the area's main
            // colour while the checkpoint is unreached, and dark blue once it is reached.
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("NorthNeutralPath", 1, 1);
            LoadPart3Scene();
            Light hanging = FactoryManager.Instance.HangingLight;

            // The battle case is checked first, before the checkpoint set is touched, so red wins
            // regardless of checkpoints.
            Map.UpdateColors(true);
            Assert.Equal(GameColors.Instance.red, hanging.color);
            // Removing and then re-adding the checkpoint flips the result between the area colour
            // and dark blue, so UpdateColors(false) reads reachedCheckpoints on each call.
            Part3SaveData.Data.reachedCheckpoints.Remove("NorthNeutralPath");
            Map.UpdateColors(false);
            Assert.Equal(Areas.CurrentArea.MainColor, hanging.color);
            Part3SaveData.Data.reachedCheckpoints.Add("NorthNeutralPath");
            Map.UpdateColors(false);
            Assert.Equal(GameColors.Instance.darkBlue, hanging.color);
        }
    }
}
