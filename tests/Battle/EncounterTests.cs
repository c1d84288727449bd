/*
 * Checks how EncounterBuilder turns battle nodes and blueprints into encounters: terrain placed at
 * the start, cards swapped for difficulty or at random, totem opponents with terrain for flyer
 * encounters, and EncounterLimitation filtering the card pool. Blueprint makes a two-turn
 * blueprint with the given cards queued on the first turn and nothing on the second, so the
 * opponent's turn plan can be checked exactly. Tests that depend on randomness sweep the save's
 * random seed over 40 values and assert each result.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Battle
{
    public class EncounterTests : EngineTest
    {
        private static EncounterBlueprintData Blueprint(params EncounterBlueprintData.CardBlueprint[] firstTurn)
        {
            EncounterBlueprintData blueprint = ScriptableObject.CreateInstance<EncounterBlueprintData>();
            blueprint.name = "TestBlueprint";
            blueprint.turns.Add(new List<EncounterBlueprintData.CardBlueprint>(firstTurn));
            blueprint.turns.Add(new List<EncounterBlueprintData.CardBlueprint>());
            return blueprint;
        }

        /// <summary>
        /// Counts the non-null entries in a row of start cards, which is how many terrain cards
        /// that row holds.
        /// </summary>
        private static int TerrainCount(CardInfo[] row)
        {
            return System.Array.FindAll(row, c => c != null).Length;
        }

        [Fact]
        public void MapNodeBattleStartsWithTerrainThatNeverFacesOtherTerrain()
        {
            BattleScene.SetDeck("Stoat", "Stoat", "Stoat", "Stoat");
            CardBattleNodeData node = new CardBattleNodeData { difficulty = 1 };
            int withTerrain = -1;
            // Each seed gives at most one terrain card per side, and no column ever holds terrain
            // on both sides.
            for (int seed = 0; seed < 40; seed++)
            {
                SaveManager.SaveFile.randomSeed = seed;
                EncounterData.StartCondition terrain = EncounterBuilder.Build(node).startConditions[0];
                int player = TerrainCount(terrain.cardsInPlayerSlots);
                int opponent = TerrainCount(terrain.cardsInOpponentSlots);
                Assert.InRange(player, 0, 1);
                Assert.InRange(opponent, 0, 1);
                for (int i = 0; i < 4; i++)
                {
                    Assert.False(terrain.cardsInPlayerSlots[i] != null && terrain.cardsInOpponentSlots[i] != null);
                }
                // The first seed that puts terrain on both sides is kept, so a real battle can
                // later be started from it.
                if (player + opponent == 2 && withTerrain < 0)
                {
                    withTerrain = seed;
                }
            }
            Assert.True(withTerrain >= 0);

            // Setting that seed again before the scene is built reproduces the same start
            // condition on the board.
            SaveManager.SaveFile.randomSeed = withTerrain;
            BattleScene scene = BattleScene.Build();
            scene.StartBattle(node);

            Assert.Single(scene.PlayerSlots.FindAll(s => s.Card != null && s.Card.Info.HasTrait(Trait.Terrain)));
            Assert.Single(scene.OpponentSlots.FindAll(s => s.Card != null && s.Card.Info.HasTrait(Trait.Terrain)));
            // This node has no blueprint, so the opponent must use the first encounter of the
            // current map region.
            Assert.Same(RunState.CurrentMapRegion.encounters[0], scene.Turns.Opponent.Blueprint);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(3, "Stoat")]
        [InlineData(4, "Grizzly")]
        public void CardsAreSwappedOnceNodeAndRunDifficultyReachTheirRequirement(int nodeDifficulty, string queued)
        {
            EncounterBlueprintData blueprint = Blueprint(new EncounterBlueprintData.CardBlueprint
            {
                card = CardLoader.GetCardByName("Stoat"),
                difficultyReplace = true,
                difficultyReq = 5,
                replacement = CardLoader.GetCardByName("Grizzly")
            });
            // The Stoat is replaced when difficulty reaches 5. The cases expect node difficulty 4,
            // but not 3, to get there once the run's difficulty is included.
            CardBattleNodeData node = new CardBattleNodeData { difficulty = nodeDifficulty, blueprint = blueprint };

            EncounterData encounter = EncounterBuilder.Build(node, true);

            Assert.Equal(queued, Assert.Single(encounter.opponentTurnPlan[0]).name);
            Assert.Empty(encounter.opponentTurnPlan[1]);
            // No start conditions are expected from this build, so only the turn plan is checked.
            Assert.Empty(encounter.startConditions);
        }

        [Theory]
        [InlineData(100, "Bee")]
        [InlineData(0, "Stoat")]
        public void RandomReplaceChanceIsAPercentageOverUnlockedReplacements(int chance, string expected)
        {
            EncounterBlueprintData blueprint = Blueprint(new EncounterBlueprintData.CardBlueprint
            {
                card = CardLoader.GetCardByName("Stoat"),
                randomReplaceChance = chance
            });
            blueprint.randomReplacementCards.Add(CardLoader.GetCardByName("Bee"));
            // Flying is marked learned, and the 100 case expects Bee to be available as a
            // replacement.
            ProgressionData.SetAbilityLearned(Ability.Flying);

            List<List<CardInfo>> plan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 0);

            Assert.Equal(expected, plan[0][0].name);
        }

        [Fact]
        public void FlyerEncountersGiveThePlayerReachTerrainAndTotemNodesBringATotem()
        {
            EncounterBlueprintData blueprint = Blueprint();
            blueprint.dominantTribes.Add(Tribe.Bird);
            // A totem node whose blueprint has Bird as a dominant tribe.
            TotemBattleNodeData node = new TotemBattleNodeData { difficulty = 5, blueprint = blueprint };
            bool sawPlayerTerrain = false;
            for (int seed = 0; seed < 40; seed++)
            {
                SaveManager.SaveFile.randomSeed = seed;
                EncounterData encounter = EncounterBuilder.Build(node);
                // Every seed must give a totem opponent with a Bird top piece.
                Assert.Equal(Opponent.Type.Totem, encounter.opponentType);
                Assert.Equal(Tribe.Bird, encounter.opponentTotem.top.prerequisites.tribe);
                foreach (CardInfo card in encounter.startConditions[0].cardsInPlayerSlots)
                {
                    // Terrain on the player's side, whenever it appears, must have Reach so it can
                    // block flyers. At least one seed must place some.
                    if (card != null)
                    {
                        sawPlayerTerrain = true;
                        Assert.True(card.HasAbility(Ability.Reach));
                    }
                }
            }
            Assert.True(sawPlayerTerrain);
        }
    
        [Theory]
        [InlineData(EncounterLimitation.Type.QueuedPerTurn, 2, true)]
        [InlineData(EncounterLimitation.Type.QueuedPerGame, 2, false)]
        [InlineData(EncounterLimitation.Type.QueuedPerGame, 3, true)]
        public void LimitationDropsCardsQueuedTooOftenThisTurnOrThisGame(EncounterLimitation.Type type, int limit, bool stoatKept)
        {
            CardInfo stoat = CardLoader.GetCardByName("Stoat");
            CardInfo wolf = CardLoader.GetCardByName("Wolf");
            List<CardInfo> pool = new List<CardInfo> { stoat, wolf };
            EncounterLimitation limitation = new EncounterLimitation { type = type, intParam = limit };

            limitation.ApplyToCardPool(pool, new List<CardInfo> { stoat }, new List<List<CardInfo>> { new List<CardInfo> { stoat } });

            Assert.Equal(stoatKept, pool.Contains(stoat));
            // The Wolf was never queued, so it stays in the pool in every case.
            Assert.Contains(wolf, pool);
        }
    }
}
