/*
 * Drives the crypt chessboard through ChessboardScene and checks its behaviour through save data,
 * piece state and scene state. Enter marks all mechanics learned, sets GrimoraReachedTable, loads
 * the scene and waits until the map is unrolled and the flow is idle. Step taps one key, runs a
 * frame and waits for node movement and flow transitions to finish. Save data written before Enter
 * is what the loaded map is checked against. From the tests, the player starts on (1,6), and north
 * is UpArrow or W.
 */
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    public class ChessboardTests : EngineTest
    {
        private static ChessboardScene Enter()
        {
            BossTable.LearnAllMechanics();
            StoryEventsData.SetEventCompleted(StoryEvent.GrimoraReachedTable, false, false);
            ChessboardScene board = ChessboardScene.Load();
            BossTable.Until(() => board.Map.FullyUnrolled && !board.Flow.Transitioning);
            return board;
        }

        private static float FogAlpha(ChessboardScene board)
        {
            // Reads the private fogAlpha field of CameraEffects, then its Value property, so the
            // test does not depend on the wrapper type. If no such field exists, GetField returns
            // null and this line throws.
            object fogAlpha = typeof(CameraEffects).GetField("fogAlpha", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(board.CameraFx);
            return (float)fogAlpha.GetType().GetProperty("Value").GetValue(fogAlpha);
        }

        private static void Step(ChessboardScene board, KeyCode key)
        {
            Input.TapKey(key);
            // Without this frame, the wait could pass before the key is processed, because
            // MovingNodes is still false at that point.
            EngineHost.RunFrame();
            BossTable.Until(() => !board.Nodes.MovingNodes && !board.Flow.Transitioning);
        }

        [Fact]
        public void EnteringTheMapRestoresTheSavedSquareShowsLivePiecesAndFogsTheTable()
        {
            // Square (3,5) and removed id 11 (Enemy1) are saved before Enter, so the load must
            // restore them.
            GrimoraSaveData.Data.gridX = 3;
            GrimoraSaveData.Data.gridY = 5;
            GrimoraSaveData.Data.removedPieces.Add(11);
            ChessboardScene board = Enter();
            EngineHost.RunSeconds(1.1f);

            Assert.Same(board.Square(3, 5), board.Nodes.ActiveNode);
            Assert.Equal(board.Square(3, 5).transform.position.x, board.Marker.transform.position.x, 3);
            Assert.True(board.EnemyPieces[0].gameObject.activeSelf);
            Assert.False(board.EnemyPieces[1].gameObject.activeSelf);
            Assert.True(board.Chest.gameObject.activeSelf);
            Assert.True(board.Fog.activeSelf);
            Assert.True(board.FogPlane.activeSelf);
            Assert.Equal(0.6f, FogAlpha(board), 3);
            // Only squares at Manhattan distance 1 from (3,5) keep their colliders on: (2,5),
            // (4,5), (3,4) and (3,6). For example, (4,6) has distance 2 and (3,5) itself has
            // distance 0, so both must be disabled.
            foreach (ChessboardMapNode square in board.Grid.GetComponentsInChildren<ChessboardMapNode>())
            {
                int[] xy = board.Grid.GetZoneXY(square.GetComponent<NavigationZone>());
                bool adjacent = Mathf.Abs(xy[0] - 3) + Mathf.Abs(xy[1] - 5) == 1;
                Assert.Equal(adjacent, square.GetComponent<BoxCollider>().enabled);
            }
            // (0,5) holds the blocker and is expected inactive.
            Assert.False(board.Square(0, 5).gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void EachStepIsSavedAndMovesOneEnemyInTurnXBeforeY()
        {
            ChessboardScene board = Enter();

            // One step north from (1,6) saves (1,5). On this step only Enemy1 moves, shifting x
            // from 6 to 5; Enemy0 stays on (1,2).
            Step(board, KeyCode.UpArrow);
            Assert.Equal(new[] { 1, 5 }, new[] { GrimoraSaveData.Data.gridX, GrimoraSaveData.Data.gridY });
            Assert.Equal(new[] { 1, 2 }, new[] { board.EnemyPieces[0].GridX, board.EnemyPieces[0].GridY });
            Assert.Equal(new[] { 5, 1 }, new[] { board.EnemyPieces[1].GridX, board.EnemyPieces[1].GridY });

            // The second step (W, also north) saves y 4. Now only Enemy0 moves, from (1,2) to
            // (2,2), and OccupyingPiece follows it from the old square to the new one.
            Step(board, KeyCode.W);
            Assert.Equal(4, GrimoraSaveData.Data.gridY);
            Assert.Equal(new[] { 2, 2 }, new[] { board.EnemyPieces[0].GridX, board.EnemyPieces[0].GridY });
            Assert.Same(board.EnemyPieces[0], board.Square(2, 2).OccupyingPiece);
            Assert.Null(board.Square(1, 2).OccupyingPiece);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheBlockedSquareCannotBeEntered()
        {
            ChessboardScene board = Enter();
            Step(board, KeyCode.UpArrow);
            // From (1,5), LeftArrow points at (0,5), the blocker's square, so the active node
            // stays on (1,5).
            Step(board, KeyCode.LeftArrow);

            Assert.Same(board.Square(1, 5), board.Nodes.ActiveNode);
            AssertNoEngineErrors();
        }

        [Fact]
        public void AnEnemyNextToThePlayerStartsItsBattleWithItsTerrainAndAWinReturnsToTheMapWithoutIt()
        {
            ChessboardScene board = Enter();
            Step(board, KeyCode.UpArrow);
            Step(board, KeyCode.UpArrow);
            Step(board, KeyCode.UpArrow);
            Step(board, KeyCode.UpArrow);
            // Four north steps bring Enemy0 next to the player and start its battle. By the time
            // the player can act, save id 10 is already in removedPieces and the fog is off.
            BossTable.Until(() => board.Scene.Turns.Opponent != null && board.Scene.PlayerCanAct);

            Assert.Contains(10, GrimoraSaveData.Data.removedPieces);
            Assert.IsType<FinaleGrimoraOpponent>(board.Scene.Turns.Opponent);
            Assert.IsType<ChessboardEnemyBattleSequencer>(board.Scene.Turns.SpecialSequencer);
            Assert.Equal("Boulder", board.Scene.OpponentSlots[1].Card.Info.name);
            Assert.False(board.Fog.activeSelf);
            Assert.False(board.EnemyPieces[0].gameObject.activeInHierarchy);

            // The last argument is false here and true in the losing test. The assertions show
            // this choice decides the winner.
            board.Scene.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, false));
            BossTable.Until(() => board.Scene.Turns.GameEnded && board.Flow.CurrentGameState == GameState.Map && board.Map.FullyUnrolled && !board.Flow.Transitioning);

            Assert.True(board.Scene.Turns.PlayerWon);
            Assert.False(board.EnemyPieces[0].gameObject.activeSelf);
            Assert.True(board.EnemyPieces[1].gameObject.activeSelf);
            // After the win the flow returns to the map with the player on (1,2), Enemy0 gone and
            // Enemy1 still shown.
            Assert.Same(board.Square(1, 2), board.Nodes.ActiveNode);
            AssertNoEngineErrors();
        }

        [Fact]
        public void OpeningTheChestIsRememberedAndTheIntroLineIsNotRepeated()
        {
            // RecordTexts collects shown lines. The intro line appears once on entry, and Single
            // at the end checks that it is not shown again when the map comes back after the
            // chest.
            System.Collections.Generic.List<string> lines = BossTable.RecordTexts();
            ChessboardScene board = Enter();
            Assert.Equal(new[] { "MOVE YOUR PIECE ONE SQUARE AT A TIME. MY PIECES MOVE AFTER YOURS." }, lines);
            // RightArrow from (1,6) targets the chest on (2,6). The flow passes through
            // SpecialCardSequence and returns to Map, with the player still on (1,6) and chest id
            // 20 removed.
            Step(board, KeyCode.RightArrow);
            BossTable.Until(() => board.Flow.CurrentGameState == GameState.SpecialCardSequence);
            BossTable.Until(() => board.Flow.CurrentGameState == GameState.Map && board.Map.FullyUnrolled && !board.Flow.Transitioning);

            Assert.Contains(20, GrimoraSaveData.Data.removedPieces);
            Assert.False(board.Chest.gameObject.activeSelf);
            Assert.Same(board.Square(1, 6), board.Nodes.ActiveNode);
            Assert.Single(lines);
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void LosingAPieceBattleGlitchesTheTableAwayAndEndsTheChapter()
        {
            ChessboardScene board = Enter();
            for (int i = 0; i < 4; i++)
            {
                Step(board, KeyCode.UpArrow);
            }
            BossTable.Until(() => board.Scene.Turns.Opponent != null && board.Scene.PlayerCanAct);
            // The card is kept so it can be checked after the loss. Unity's overloaded == makes a
            // destroyed object compare equal to null.
            PlayableCard inHand = board.Scene.Hand.CardsInHand[0];
            board.Scene.Run(Singleton<LifeManager>.Instance.ShowDamageSequence(5, 5, true));
            BossTable.Until(() => board.GrimoraHand.CursorSelectEnded != null, 9000);

            Assert.False(board.Scene.Turns.PlayerWon);
            Assert.True(inHand == null);
            Assert.Null(Object.FindObjectOfType<TableRuleBook>());
            // Clicking the figure's hand ends in the Part1_Cabin scene with FinaleCryptCompleted
            // set.
            board.Scene.Click(board.GrimoraHand);
            Assert.True(EngineHost.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Part1_Cabin", 9000));
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FinaleCryptCompleted));
            AssertNoEngineErrors();
        }
    }
}
