using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class PuzzleTests : RunTest
    {
        [Fact]
        public void TheSafeBangsUntilTheDialsShowItsCodeThenOpensOnItsContents()
        {
            SafeInteractable safe = null;
            List<SpinningLockInteractable> dials = new List<SpinningLockInteractable>();
            MainInputInteractable film = null;
            Cabin c = Cabin.Build(b =>
            {
                safe = Cabin.Add<SafeInteractable>("Safe", b.Seat);
                for (int i = 0; i < 2; i++)
                {
                    dials.Add(Cabin.Add<SpinningLockInteractable>("Dial" + i, b.Seat, parent: safe.transform));
                    Set(Wire(dials[i]), "numPositions", 4);
                }
                Set(safe, "locks", dials);
                Set(safe, "correctLockPositions", new List<int> { 1, 3 });
                film = Cabin.Add<MainInputInteractable>("FilmRoll", b.Seat, parent: safe.transform);
                film.gameObject.SetActive(false);
                Set(safe, "interiorObjects", new List<MainInputInteractable> { film });
                Wire(safe);
            });
            StoryEventsData.EraseEvent(StoryEvent.SafeOpened);
            c.EnterFirstPerson();
            Animator door = Get<Animator>(safe, "doorAnim");
            Assert.Equal("banging", door.CurrentStateName);

            Cabin.Click(safe);
            Assert.Equal(CursorType.Rotate, Cabin.Hover(dials[0]));
            Cabin.Click(dials[0]);
            for (int i = 0; i < 3; i++)
            {
                Assert.False(StoryEventsData.EventCompleted(StoryEvent.SafeOpened));
                Cabin.Click(dials[1]);
            }
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(270f, Get<Transform>(dials[1], "spinner").localEulerAngles.z, 1);
            Assert.Equal("open", door.CurrentStateName);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.SafeOpened));
            Assert.True(film.gameObject.activeSelf && !film.Enabled);
            Assert.Equal(CursorType.Default, Cabin.Hover(dials[0]));
            EngineHost.RunSeconds(2f);
            Assert.True(film.Enabled);
            AssertNoEngineErrors();
        }

        private static WallCandlesPuzzle WallCandles(Cabin b)
        {
            WallCandlesPuzzle puzzle = Cabin.Add<WallCandlesPuzzle>("WallCandles", b.Seat);
            List<GameObject> flames = new List<GameObject>();
            for (int i = 0; i < 3; i++)
            {
                flames.Add(Cabin.Add<CabinInteractable>("Flame" + i, b.Seat, parent: puzzle.transform).gameObject);
                flames[i].AddComponent<Animator>();
            }
            Set(puzzle, "candleFlames", flames);
            Set(puzzle, "candleParticles", flames.ConvertAll(f => Cabin.Obj("Smoke", f.transform)));
            return Wire(puzzle);
        }

        [Fact]
        public void TheFifthBlownOutWallCandleOpensTheLampAndRevealsItsCard()
        {
            SaveManager.SaveFile.wallCandlesProgress = 4;
            WallCandlesPuzzle puzzle = null;
            Cabin c = Cabin.Build(b => puzzle = WallCandles(b)).EnterFirstPerson();
            List<GameObject> flames = Get<List<GameObject>>(puzzle, "candleFlames");
            DiscoverableCardInteractable card = Get<DiscoverableCardInteractable>(puzzle, "card");

            Cabin.Click(flames[2].GetComponent<CabinInteractable>());
            Assert.Equal("candle_blowout", flames[2].GetComponent<Animator>().CurrentStateName);
            Assert.Equal(5, SaveManager.SaveFile.wallCandlesProgress);
            Assert.True(c.Player.MoveLocked && InteractionCursor.Instance.InteractionDisabled);
            EngineHost.RunSeconds(2f);
            Assert.Equal(15f, Get<ParticleSystem>(puzzle, "mainSmoke").emission.rateOverTime);
            EngineHost.RunSeconds(2f);
            Assert.Equal("unlock", Get<Animator>(puzzle, "lampAnim").CurrentStateName);
            TableScene.RunClickingThrough(() => card == null);
            EngineHost.RunFrame();
            Assert.False(c.Player.MoveLocked || InteractionCursor.Instance.InteractionDisabled);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(0, "TFF", 0f)]
        [InlineData(2, "FTF", 5f)]
        [InlineData(3, "FFT", 10f)]
        public void EachNewRunLightsTheNextWallCandle(int progress, string lit, float smoke)
        {
            SaveManager.SaveFile.wallCandlesProgress = progress;
            WallCandlesPuzzle puzzle = null;
            Cabin.Build(b => puzzle = WallCandles(b));
            EngineHost.RunFrame();
            Assert.Equal(lit, string.Concat(Get<List<GameObject>>(puzzle, "candleFlames").ConvertAll(f => f.activeSelf ? "T" : "F")));
            Assert.Equal(smoke, Get<ParticleSystem>(puzzle, "fumingSmoke").emission.rateOverTime);
        }

        [Fact]
        public void ThePaintingShowsItsSeededCardsAndPlacingThemOnTheBoardOffersTheClover()
        {
            OilPaintingPuzzle painting = null;
            List<SelectableCard> shown = new List<SelectableCard>();
            List<HoldableInteractable> rewards = new List<HoldableInteractable>();
            GenericMainInputInteractable take = null;
            Cabin c = Cabin.Build(b =>
            {
                painting = Cabin.Add<OilPaintingPuzzle>("Painting", b.Seat);
                Set(painting, "takeRewardInteractable", take = Cabin.Add<GenericMainInputInteractable>("Take", b.Seat, parent: painting.transform));
                for (int i = 0; i < 4; i++)
                {
                    shown.Add(Tests.Battle.BattleScene.MakeSelectableCard("Shown" + i).GetComponent<SelectableCard>());
                }
                Set(painting, "solutionCards", shown);
                foreach (System.Type type in new[] { typeof(HoldableCloverPot), typeof(HoldableCandleArm), typeof(HoldableBeeFigurine) })
                {
                    rewards.Add((HoldableInteractable)Cabin.Obj(type.Name, b.Player.transform).AddComponent(type));
                }
                rewards.ForEach(r => r.gameObject.SetActive(false));
                Set(painting, "rewardHoldableItems", rewards);
                Set(painting, "rewardDisplayedItems", rewards.ConvertAll(r => Cabin.Obj("Shown" + r.name, painting.transform)));
                Wire(painting);
            });
            List<string> solution = SaveManager.SaveFile.oilPaintingState.puzzleSolution;
            Assert.Equal(2, solution.FindAll(n => n != null).Count);
            Assert.Contains("Squirrel", solution);
            c.EnterFirstPerson();
            c.Player.LookAtDirection(LookDirection.South);
            EngineHost.RunFrames(2);
            for (int i = 0; i < 4; i++)
            {
                Assert.Equal(solution[i] != null, shown[i].gameObject.activeSelf);
            }
            Assert.False(take.gameObject.activeSelf);

            c.ReturnToTable();
            for (int i = 0; i < 4; i++)
            {
                if (solution[i] != null)
                {
                    c.Scene.Battle.Run(BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName(solution[i]), c.Scene.Battle.PlayerSlots[i]));
                }
            }
            Assert.True(SaveManager.SaveFile.oilPaintingState.puzzleSolved);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.OilPaintingPuzzle));
            Assert.True(take.gameObject.activeSelf);
            c.EnterFirstPerson();
            Cabin.Click(take);
            Assert.Equal(rewards[0], c.Player.ItemHolder.Holdable);
            Assert.True(SaveManager.SaveFile.oilPaintingState.rewardTaken);
            AssertNoEngineErrors();
        }
    }
}
