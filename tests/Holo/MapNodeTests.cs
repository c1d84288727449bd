/*
 * Checks map node behaviour after boss battles, fast travel, the bounty icon on the marker, and
 * the node data that each node type builds. The boss tests register areas holding a boss node with
 * one loot node, wired by MakeBoss, plus a torrent object that a story flag switches on. The
 * node-data tests build a lone HoloMapNode and read its Data. Flow, Areas and Map are driven as
 * they would be after a battle or a toggle, and the engine runs for set times before the asserts.
 */
using System;
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Holo
{
    public class MapNodeTests : HoloTest
    {
        [Fact]
        public void AfterAWonBossBattleTheBossIsSavedAsBeatenItsTorrentShowsInTheStartAreaAndItsLootSpews()
        {
            // The start area carries a torrent that is active once PhotographerDefeated is
            // complete. The boss and its loot live in the area at row 1, where the player starts.
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
            {
                ActiveIfStoryFlag torrent = Child(area, "Torrent").AddComponent<ActiveIfStoryFlag>();
                Set(torrent, "storyFlag", StoryEvent.PhotographerDefeated);
                Set(torrent, "activeIfConditionMet", true);
            });
            RegisterArea("StartingArea_2_1", true, false, false, false, setup: (area, holo) => MakeBoss(area, holo, StoryEvent.PhotographerDefeated));
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("StartingArea", 2, 1);
            LoadPart3Scene();
            Assert.False(Areas.CurrentArea.transform.Find("Loot").gameObject.activeSelf);

            // A TurnManager whose PlayerWon backing field is true, together with the defeat event
            // and the boss as active node, makes the switch to the map play out as a won boss
            // battle.
            TurnManager turns = Make<TurnManager>("TurnManager");
            Set(turns, "<PlayerWon>k__BackingField", true);
            StoryEventsData.SetEventCompleted(StoryEvent.PhotographerDefeated, false, false);
            Flow.ActiveNode = Areas.CurrentArea.BossNode;
            Flow.TransitionToGameState(GameState.Map);
            // The flow first shows the start area at row 0 with its torrent on. About four seconds
            // later it is back at row 1, where the boss is completed and the loot is shown.
            Assert.True(EngineHost.RunUntil(() => Areas.CurrentArea.GridY == 0, 600));
            EngineHost.RunSeconds(1.5f);
            Assert.Equal(0, Areas.CurrentArea.GridY);
            Assert.True(Areas.CurrentArea.transform.Find("Torrent").gameObject.activeSelf);
            EngineHost.RunSeconds(4f);

            Assert.Equal(1, Areas.CurrentArea.GridY);
            Assert.True(Areas.CurrentArea.BossNode.Completed);
            Assert.True(Areas.CurrentArea.transform.Find("Loot").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AfterTheFourthBossTheLootIsCancelledAndSaved()
        {
            RegisterArea("StartingArea_2_0", false, true, true, true, setup: (area, holo) =>
            {
                MakeBoss(area, holo, StoryEvent.CanvasDefeated);
                ActiveIfStoryFlag torrent = Child(area, "Torrent").AddComponent<ActiveIfStoryFlag>();
                Set(torrent, "storyFlag", StoryEvent.CanvasDefeated);
                Set(torrent, "activeIfConditionMet", true);
            });
            LoadPart3Scene();
            // With all four boss events complete, showing the CanvasDefeated result leaves the
            // loot node completed but hidden instead of shown.
            foreach (StoryEvent boss in new[] { StoryEvent.PhotographerDefeated, StoryEvent.ArchivistDefeated, StoryEvent.TelegrapherDefeated, StoryEvent.CanvasDefeated })
            {
                StoryEventsData.SetEventCompleted(boss, false, false);
            }

            Map.ShowBossDefeated(StoryEvent.CanvasDefeated);
            EngineHost.RunSeconds(7f);

            AssertNoEngineErrors();
            HoloMapNode loot = Areas.CurrentArea.transform.Find("Loot").GetComponent<HoloMapNode>();
            Assert.True(loot.Completed);
            Assert.False(loot.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        private void MakeBoss(GameObject area, HoloMapArea holo, StoryEvent defeatedEvent)
        {
            // The boss sits at the area origin with the given defeat event and owns one
            // AddCardAbility loot node at (0.5, 0.5). It also becomes the area's boss node.
            HoloMapBossNode boss = MakeNode<HoloMapBossNode>(area, "Boss", Vector2.zero, HoloMapNode.NodeDataType.BossBattle);
            Set(boss, "bossDefeatedStoryEvent", defeatedEvent);
            HoloMapNode loot = MakeNode<HoloMapNode>(area, "Loot", new Vector2(0.5f, 0.5f), HoloMapNode.NodeDataType.AddCardAbility);
            Set(boss, "lootNodes", new List<HoloMapNode> { loot });
            Set(holo, "bossNode", boss);
            Set(holo, "activateBossOnEnter", false);
        }

        [Fact]
        public void FastTravelOffersOnlyReachedCheckpointsAndFliesThere()
        {
            FastTravelNode start = null;
            FastTravelNode north = null;
            // The player stands on the north checkpoint, whose reached flag is removed after load,
            // so only the start node should be offered.
            Part3SaveData.Data.playerPos = new Part3SaveData.WorldPosition("NorthNeutralPath", 1, 1);
            LoadPart3Scene(() =>
            {
                start = MakeFastTravelNode("StartingArea", 2, 0);
                north = MakeFastTravelNode("NorthNeutralPath", 1, 1);
                // Both nodes are handed to the fast-travel map before the scene loads.
                Set(FastTravel, "nodes", new List<FastTravelNode> { start, north });
            });
            Part3SaveData.Data.reachedCheckpoints.Remove("NorthNeutralPath");

            // Only the reached start checkpoint shows, and the current area is hidden while the
            // fast-travel map is up.
            Map.ToggleFastTravelActive(true);
            EngineHost.RunFrames(5);
            Assert.True(start.gameObject.activeSelf);
            Assert.False(north.gameObject.activeSelf);
            Assert.False(Areas.CurrentArea.gameObject.activeSelf);

            // Picking start flies to StartingArea. Two seconds later the fast-travel map is closed
            // and the saved position is (2, 0).
            Click(start);
            EngineHost.RunUntil(() => Areas.CurrentWorld.Id == "StartingArea", 600);
            EngineHost.RunSeconds(2f);

            Assert.False(FastTravel.gameObject.activeSelf);
            Assert.Equal(2, Part3SaveData.Data.playerPos.gridX);
            Assert.Equal(0, Part3SaveData.Data.playerPos.gridY);
            AssertNoEngineErrors();
        }

        private FastTravelNode MakeFastTravelNode(string world, int x, int y)
        {
            // The grid coordinates double as the node's map position, and the world id serves as
            // both its object name and its target.
            FastTravelNode node = MakeNode<FastTravelNode>(FastTravel.gameObject, world, new Vector2(x, y), HoloMapNode.NodeDataType.FastTravel);
            Set(node, "worldId", world);
            Set(node, "gridX", x);
            Set(node, "gridY", y);
            return node;
        }

        /// <summary>
        /// A bounty of 44 shows no icon and 45 shows the first, so 45 is the lowest bounty with an
        /// icon. 100 shows the second and 1000 the third.
        /// </summary>
        [Theory]
        [InlineData(44, -1)]
        [InlineData(45, 0)]
        [InlineData(100, 1)]
        [InlineData(1000, 2)]
        public void TheMarkerShowsTheIconOfItsBountyTier(int bounty, int shownIcon)
        {
            LoadPart3Scene();
            Part3SaveData.Data.bounty = bounty;
            // One frame lets the marker pick up a bounty that changed after load.
            EngineHost.RunFrame();

            GameObject[] icons = Get<GameObject[]>(Get<HoloBountyIcons>(Marker, "bountyIcons"), "bountyTierObjects");
            // Exactly the expected icon is active; with -1 every icon must be hidden.
            for (int i = 0; i < icons.Length; i++)
            {
                Assert.Equal(i == shownIcon, icons[i].activeSelf);
            }
        }

        /// <summary>
        /// MoveArea and GainCurrency both give a plain NodeData; each other type maps to its own
        /// data type.
        /// </summary>
        [Theory]
        [InlineData(HoloMapNode.NodeDataType.MoveArea, typeof(NodeData))]
        [InlineData(HoloMapNode.NodeDataType.MoveAreaBattle, typeof(CardBattleNodeData))]
        [InlineData(HoloMapNode.NodeDataType.CardChoice, typeof(CardChoicesNodeData))]
        [InlineData(HoloMapNode.NodeDataType.AttachGem, typeof(AttachGemNodeData))]
        [InlineData(HoloMapNode.NodeDataType.CreateTransformer, typeof(CreateTransformerNodeData))]
        [InlineData(HoloMapNode.NodeDataType.UnlockItemShieldGenerator, typeof(UnlockPart3ItemNodeData))]
        [InlineData(HoloMapNode.NodeDataType.ModifySideDeckConduit, typeof(ModifySideDeckNodeData))]
        [InlineData(HoloMapNode.NodeDataType.BuildACard, typeof(BuildACardNodeData))]
        [InlineData(HoloMapNode.NodeDataType.MoveAreaTrade, typeof(TradeCardsNodeData))]
        [InlineData(HoloMapNode.NodeDataType.GainCurrency, typeof(NodeData))]
        public void EachNodeTypeBuildsItsNodeData(HoloMapNode.NodeDataType type, Type dataType)
        {
            HoloMapNode node = Make<HoloMapNode>("Node", n =>
            {
                Set(n, "nodeType", type);
                Set(n, "nodeRenderers", new List<Renderer>());
            });

            Assert.Equal(dataType, node.Data.GetType());
        }

        [Fact]
        public void ABridgeBattlePutsRailingsInTheOuterSlotsAndRaisesDifficultyPerBoss()
        {
            // With one boss beaten, a node difficulty of 2 reads back as 3.
            StoryEventsData.SetEventCompleted(StoryEvent.ArchivistDefeated, false, false);
            HoloMapNode node = Make<HoloMapNode>("Node", n =>
            {
                Set(n, "nodeType", HoloMapNode.NodeDataType.MoveAreaBattle);
                Set(n, "encounterDifficulty", 2);
                Set(n, "bridgeBattle", true);
                Set(n, "nodeRenderers", new List<Renderer>());
            });

            CardBattleNodeData data = (CardBattleNodeData)node.Data;
            EncounterData.StartCondition start = data.PredefinedStartConditions[0];
            Assert.Equal(3, data.difficulty);
            // The railings take player slot 0 and opponent queue slot 4, while opponent slot 2
            // stays empty.
            Assert.Equal("BridgeRailing", start.cardsInPlayerSlots[0].name);
            Assert.Equal("BridgeRailing", start.cardsInOpponentQueue[4].name);
            Assert.Null(start.cardsInOpponentSlots[2]);
        }
    }
}
