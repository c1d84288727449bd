/*
 * Runs four cabin puzzles through clicks and elapsed time: the dial safe, the wall candles that
 * progress across runs, the oil painting with a seeded solution, and the wardrobe with its key,
 * drawer and slider. Each test builds its objects in Cabin.Build, fills private fields with Set,
 * wires them, and enters first person where clicks are needed. The tests assert on animator state
 * names, save-file progress, story events and which objects are active or enabled. WallCandles is
 * the shared builder for the two candle tests; the other puzzles are built inline.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using TMPro;
using Tests.Run;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class PuzzleTests : EngineTest
    {
        [Fact]
        public void TheSafeBangsUntilTheDialsShowItsCodeThenOpensOnItsContents()
        {
            SafeInteractable safe = null;
            List<SpinningLockInteractable> dials = null;
            MainInputInteractable film = null;
            Cabin c = Cabin.Build(b =>
            {
                safe = Cabin.Add<SafeInteractable>("Safe", b.Seat);
                // Two dials, A then B, as children of the safe. Their list order matches the order
                // of correctLockPositions.
                Set(safe, "locks", dials = new[] { "A", "B" }.Select(n => Wire(Cabin.Add<SpinningLockInteractable>(n, b.Seat, parent: safe.transform))).ToList());
                // With four positions, each click turns a dial by 360 / 4 = 90 degrees.
                dials.ForEach(d => Set(d, "numPositions", 4));
                // The code is dial A at 1 and dial B at 3.
                Set(safe, "correctLockPositions", new List<int> { 1, 3 });
                film = Cabin.Add<MainInputInteractable>("FilmRoll", b.Seat, parent: safe.transform);
                film.gameObject.SetActive(false);
                Set(safe, "interiorObjects", new List<MainInputInteractable> { film });
                Wire(safe);
            });
            // Erased so the safe starts closed, with its door in the banging state.
            StoryEventsData.EraseEvent(StoryEvent.SafeOpened);
            c.EnterFirstPerson();
            Animator door = Get<Animator>(safe, "doorAnim");
            Assert.Equal("banging", door.CurrentStateName);

            Cabin.Click(safe);
            // Clicking the safe first makes its dials rotatable.
            Assert.Equal(CursorType.Rotate, Cabin.Hover(dials[0]));
            // These clicks leave A at 1 and B at 2, one short of the code, so the safe stays shut.
            new[] { dials[0], dials[1], dials[1] }.ToList().ForEach(Cabin.Click);
            Assert.False(Cabin.Done(StoryEvent.SafeOpened));
            // The fourth click on B brings it to 3 and matches the code. Its spinner ends at 3 *
            // 90 = 270 degrees.
            Cabin.Click(dials[1]);
            EngineHost.RunSeconds(0.3f);
            Assert.Equal(270f, Get<Transform>(dials[1], "spinner").localEulerAngles.z, 1);
            // The film roll is shown as soon as the door opens, but it becomes clickable only 2
            // seconds later. The dials also stop offering the rotate cursor.
            Assert.True(door.CurrentStateName == "open" && Cabin.Done(StoryEvent.SafeOpened) && film.gameObject.activeSelf && !film.Enabled);
            Assert.Equal(CursorType.Default, Cabin.Hover(dials[0]));
            EngineHost.RunSeconds(2f);
            Assert.True(film.Enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Builds three flames, each a clickable object with its own Animator and a Smoke child.
        /// The flames become the puzzle's candleFlames, and the smoke children its candleParticles,
        /// in the same order.
        /// </summary>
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
            Set(puzzle, "candleParticles", flames.ConvertAll(f => BattleScene.Obj("Smoke", f.transform)));
            return Wire(puzzle);
        }

        [Fact]
        public void TheFifthBlownOutWallCandleOpensTheLampAndRevealsItsCard()
        {
            // Starting at 4 makes the next blown-out candle the fifth.
            SaveManager.SaveFile.wallCandlesProgress = 4;
            WallCandlesPuzzle puzzle = null;
            Cabin c = Cabin.Build(b => puzzle = WallCandles(b)).EnterFirstPerson();
            GameObject flame = Get<List<GameObject>>(puzzle, "candleFlames")[2];
            DiscoverableCardInteractable card = Get<DiscoverableCardInteractable>(puzzle, "card");

            // Blowing out flame 2 raises the progress to 5. It also locks movement and disables
            // interaction while the lamp sequence runs.
            Cabin.Click(flame.GetComponent<CabinInteractable>());
            Assert.True(flame.GetComponent<Animator>().CurrentStateName == "candle_blowout" && SaveManager.SaveFile.wallCandlesProgress == 5);
            Assert.True(c.Player.MoveLocked && InteractionCursor.Instance.InteractionDisabled);
            EngineHost.RunSeconds(2f);
            // Two seconds on, the main smoke emits at 15 per second. Two more seconds put the lamp
            // into its unlock state.
            Assert.Equal(15f, Get<ParticleSystem>(puzzle, "mainSmoke").emission.rateOverTime);
            EngineHost.RunSeconds(2f);
            Assert.Equal("unlock", Get<Animator>(puzzle, "lampAnim").CurrentStateName);
            // The sequence ends once the discovered card is clicked through and destroyed, and one
            // more frame frees both moving and looking.
            TableScene.RunClickingThrough(() => card == null);
            EngineHost.RunFrame();
            Assert.False(c.Player.MoveLocked || c.Player.LookLocked);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Per case, exactly one flame is lit. Progress 0 lights flame 0 with no fuming smoke, 2
        /// lights flame 1 with 5, and 3 lights flame 2 with 10.
        /// </summary>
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
            // Encodes each flame as T when active and F otherwise, in list order.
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
                // Four shown cards, one per board slot, matched by index against the four solution
                // entries.
                Set(painting, "solutionCards", shown);
                // The three rewards are created under the player and then hidden. The first, the
                // clover pot, is the one the take click should hand over.
                rewards.AddRange(new[] { typeof(HoldableCloverPot), typeof(HoldableCandleArm), typeof(HoldableBeeFigurine) }.Select(t => (HoldableInteractable)BattleScene.Obj(t.Name, b.Player.transform).AddComponent(t)));
                rewards.ForEach(r => r.gameObject.SetActive(false));
                Set(painting, "rewardHoldableItems", rewards);
                Set(painting, "rewardDisplayedItems", rewards.ConvertAll(r => BattleScene.Obj("Shown" + r.name, painting.transform)));
                Wire(painting);
            });
            List<string> solution = SaveManager.SaveFile.oilPaintingState.puzzleSolution;
            // The seeded solution must include Squirrel and have exactly two non-null entries.
            Assert.True(solution.Contains("Squirrel") && solution.Count(n => n != null) == 2);
            c.EnterFirstPerson();
            c.Player.LookAtDirection(LookDirection.South);
            EngineHost.RunFrames(2);
            // Looking south for two frames shows exactly the cards whose solution entry is
            // non-null.
            Assert.Equal(solution.ConvertAll(n => n != null), shown.ConvertAll(s => s.gameObject.activeSelf));
            Assert.False(take.gameObject.activeSelf);

            c.ReturnToTable();
            // Puts each solution card into the player slot with the same index, skipping null
            // entries.
            foreach (int i in Enumerable.Range(0, 4).Where(i => solution[i] != null))
            {
                c.Battle.Run(BoardManager.Instance.CreateCardInSlot(CardLoader.GetCardByName(solution[i]), c.Battle.PlayerSlots[i]));
            }
            // Placing the last card solves the puzzle, shows the take interactable and teaches the
            // painting mechanic.
            Assert.True(SaveManager.SaveFile.oilPaintingState.puzzleSolved && take.gameObject.activeSelf);
            Assert.True(ProgressionData.LearnedMechanic(MechanicsConcept.OilPaintingPuzzle));
            c.EnterFirstPerson();
            Cabin.Click(take);
            // Taking the reward puts the first reward in the player's hand and marks it as taken
            // in the save file.
            Assert.Equal(rewards[0], c.Player.ItemHolder.Holdable);
            Assert.True(SaveManager.SaveFile.oilPaintingState.rewardTaken);
            AssertNoEngineErrors();
        }
    

        [Fact]
        public void TheKeyOpensTheWardrobeAndADrawerOpensAtFiveSliderDamage()
        {
            HoldableInteractable key = null;
            WardrobePanelInteractable panel = null;
            WardrobeDrawerInteractable drawer = null;
            WardrobeSlider slider = null;
            HighlightedInteractable bell = null;
            WardrobeSliderInteractable up = null;
            Cabin c = Cabin.Build(b =>
            {
                key = Cabin.ShelfItem<HoldableInteractable>("Key", b.Seat, LookDirection.North);
                panel = Cabin.Add<WardrobePanelInteractable>("Panel", b.Seat);
                drawer = Cabin.Add<WardrobeDrawerInteractable>("Drawer", b.Seat);
                Set(panel, "key", key);
                Set(panel, "topDrawers", new List<WardrobeDrawerInteractable> { drawer });
                bell = Cabin.Add<HighlightedInteractable>("Bell", b.Seat, parent: drawer.transform);
                Cabin.Child<Animator>("BellAnim", bell);
                Set(drawer, "button", bell);
                WardrobeSliderTrack track = Cabin.Add<WardrobeSliderTrack>("Track", b.Seat, parent: drawer.transform);
                slider = Cabin.Add<WardrobeSlider>("Grizzly", b.Seat, parent: track.transform);
                slider.CardInfo = CardLoader.GetCardByName("Grizzly");
                Set(slider, "moveUpInteractable", up = Cabin.Add<WardrobeSliderInteractable>("Up", b.Seat, parent: slider.transform));
                up.moveUp = true;
                Set(up, "slider", slider);
                // The Grizzly slider sits at index 3 of the track's four positions, with the first
                // three empty.
                Set(track, "sliders", new List<SliderPuzzleSlider> { null, null, null, slider });
                Set(drawer, "sliderTracks", new List<SliderPuzzleTrack> { track });
                // The key, track and up control are not wired here, only the panel, the drawer and
                // the slider.
                new Component[] { panel, drawer, slider }.ToList().ForEach(x => Wire(x));
            }).EnterFirstPerson();
            TMP_Text damage = Get<TextMeshPro>(drawer, "damageText");

            Cabin.Click(key);
            Assert.Equal(CursorType.Place, Cabin.Hover(panel));
            Cabin.Click(panel);
            // Using the key on the panel consumes the key, records the panel event and keeps the
            // drawer disabled while the wardrobe opens.
            Assert.True(key == null && Cabin.Done(StoryEvent.WardrobePanelOpened) && !drawer.Enabled);
            Assert.Equal("open", Get<Animator>(panel, "wardrobeAnim").CurrentStateName);
            // Five seconds let the opening finish before the drawer is clicked.
            EngineHost.RunSeconds(5f);
            Cabin.Click(drawer);
            EngineHost.RunSeconds(0.3f);

            Cabin.Click(bell);
            EngineHost.RunSeconds(2f);
            // Ringing the bell before any slider move shows 0 of 5, with the denominator in a
            // smaller rich-text size, and the drawer stays shut.
            Assert.Equal("0<size=8>/5", damage.text);
            Assert.False(Cabin.Done(StoryEvent.WardrobeDrawer1Opened));

            // One move up of the Grizzly slider is enough for the next bell press to record the
            // drawer event at once.
            Cabin.Click(up);
            EngineHost.RunSeconds(0.3f);
            Cabin.Click(bell);
            Assert.True(Cabin.Done(StoryEvent.WardrobeDrawer1Opened));
            EngineHost.RunSeconds(2f);
            // Two seconds after that press, the readout shows 5 of 5 and the drawer animator is in
            // its unlock state.
            Assert.True(damage.text == "5<size=8>/5" && Get<Animator>(drawer, "anim").CurrentStateName == "unlock");
            AssertNoEngineErrors();
        }
    
    }
}
