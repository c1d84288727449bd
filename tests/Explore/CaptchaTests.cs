/*
 * Tests each captcha puzzle kind on a cabin terminal at the seat, plus the factory lift that rides
 * down from that terminal to the scrybes. Terminal builds the cabin and stores the terminal in the
 * shared screen field. The tests click the screen before Puzzle and Press read the screen's puzzle
 * and puzzleInteractables fields. Puzzle data is set through reflection, with Questions building
 * one entry of a puzzle's private nested type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using Tests.Run;
using TMPro;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class CaptchaTests : EngineTest
    {
        /// <summary>
        /// Terminal sets this field and the other helpers read it, so each test builds one terminal
        /// before using them.
        /// </summary>
        private PuzzleScreenInteractable screen;

        // A terminal at the seat: its puzzle prefab holds T (set up by setup, the rest wired), its
        // interactables prefab the buttons; without confirm the puzzle has no confirm button.
        private Cabin Terminal<T>(int buttons, bool confirm, Action<T> setup, Action<Cabin> extra = null) where T : CaptchaPuzzle
        {
            return Cabin.Build(b =>
            {
                screen = Cabin.Add<PuzzleScreenInteractable>("Terminal", b.Seat);
                Set(screen, "terminalEmissiveRenderers", new List<Renderer> { screen.gameObject.AddComponent<MeshRenderer>() });
                Wire(screen);
                T puzzle = BattleScene.Obj("Puzzle").AddComponent<T>();
                setup(puzzle);
                Wire(puzzle);
                // Reading back the frame that Wire assigned and writing it again keeps the frame.
                // Writing null removes the confirm button from the prefab.
                Set(puzzle, "confirmButtonFrame", confirm ? Get<SpriteRenderer>(puzzle, "confirmButtonFrame") : null);
                Set(screen, "puzzlePrefab", EngineHost.MakePrefab(puzzle.gameObject));
                CaptchaPuzzleInteractables set = BattleScene.Obj("Buttons").AddComponent<CaptchaPuzzleInteractables>();
                // Each button's index in this list is the number Press takes, and every button is
                // usable from the seat facing north.
                set.interactables = Enumerable.Range(0, buttons).Select(i => Cabin.Add<GenericMainInputInteractable>("Button" + i, b.Seat, parent: set.transform)).ToList();
                Set(screen, "puzzleInteractablesPrefab", EngineHost.MakePrefab(set.gameObject));
                extra?.Invoke(b);
            }).EnterFirstPerson();
        }

        private T Puzzle<T>() where T : CaptchaPuzzle
        {
            // The stored puzzle is cast to T, so asking for a different puzzle type throws.
            return (T)Get<CaptchaPuzzle>(screen, "puzzle");
        }

        private void Press(params int[] buttons)
        {
            foreach (int button in buttons)
            {
                Cabin.Click(Get<CaptchaPuzzleInteractables>(screen, "puzzleInteractables").interactables[button]);
                EngineHost.RunSeconds(0.2f);
            }
        }

        private static List<Sprite> Sprites => new List<Sprite> { new Sprite(), new Sprite(), new Sprite() };

        private static bool Solved => Cabin.Done(StoryEvent.CaptchaPuzzle1Complete);

        // One entry of the puzzle's private question type, its fields given as name, value.
        private static System.Collections.IList Questions(Type puzzle, string type, params object[] fields)
        {
            Type nested = puzzle.GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
            object entry = Activator.CreateInstance(nested);
            // Fields must come in name, value pairs, and each name is looked up as a public field
            // of the nested type.
            for (int i = 0; i < fields.Length; i += 2)
            {
                nested.GetField((string)fields[i]).SetValue(entry, fields[i + 1]);
            }
            // The list is a List of the nested type, built by reflection so it can go into the
            // puzzle's private field.
            System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(nested));
            list.Add(entry);
            return list;
        }

        private static List<T> Three<T>(Component parent) where T : Component
        {
            return new List<T> { Wire(Cabin.Child<T>("A", parent)), Wire(Cabin.Child<T>("B", parent)), Wire(Cabin.Child<T>("C", parent)) };
        }

        private static void MathPuzzle(MathCaptchaPuzzle p, params int[] solutions)
        {
            // There is one question object per solution, named after its number, so MathPuzzle(p,
            // 2, 1) makes Question2 and then Question1.
            Set(p, "questionObjects", Array.ConvertAll(solutions, n => BattleScene.Obj("Question" + n, p.transform)));
            Set(p, "solutions", solutions);
        }

        [Fact]
        public void TheMathTerminalCountsFromZeroQuitsAt666RestartsOnAWrongAnswerAndLightsWhenSolved()
        {
            Cabin c = Terminal<MathCaptchaPuzzle>(3, true, p => MathPuzzle(p, 2, 1));
            Cabin.Click(screen);
            MathCaptchaPuzzle math = Puzzle<MathCaptchaPuzzle>();
            GameObject[] questions = Get<GameObject[]>(math, "questionObjects");
            Press(2);
            Assert.Equal("0", Get<TextMeshPro>(math, "numberText").text);
            // Starting from 665, one press of button 1 reaches 666, at which the test expects a
            // quit request.
            Set(math, "currentNum", 665);
            Press(1);
            Assert.True(EngineHost.QuitRequested);
            Press(0);
            EngineHost.RunSeconds(0.5f);
            // Here button 1 raises the count and button 0 submits, so 1, 1, 0 answers the first
            // question with 2.
            Press(1, 1, 0);
            Assert.True(questions[1].activeSelf && !questions[0].activeSelf);
            // A wrong answer on the second question shows the incorrect icon and brings back the
            // first question, so the puzzle starts over.
            Press(0);
            Assert.True(Get<GameObject>(math, "incorrectIcon").activeSelf && questions[0].activeSelf);

            EngineHost.RunSeconds(0.5f);
            // 1, 1, 0 answers 2 and then 1, 0 answers 1, which solves both questions.
            Press(1, 1, 0, 1, 0);
            Assert.True(Solved && Get<GameObject>(math, "completedIcon").activeSelf);
            EngineHost.RunSeconds(0.5f);
            Assert.False(screen.Zoomed || c.Player.MoveLocked);
            Assert.True(Get<List<Renderer>>(screen, "terminalEmissiveRenderers")[0].material.IsKeywordEnabled("_EMISSION"));
            EngineHost.RunSeconds(3f);
            // Three seconds later the puzzle object is gone; Unity's overloaded == reports a
            // destroyed object as null.
            Assert.True(math == null);

            // Clicking again shows a puzzle with the completed icon but creates no buttons.
            Cabin.Click(screen);
            Assert.True(Get<GameObject>(Puzzle<MathCaptchaPuzzle>(), "completedIcon").activeSelf);
            Assert.True(Get<CaptchaPuzzleInteractables>(screen, "puzzleInteractables") == null);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheCheckmarkAppearsOnceTheDredgingRoomIsOpenAndOneTickSolvesIt(bool open)
        {
            if (open)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.DredgingRoomUnlocked);
            }
            Terminal<CheckmarkCaptchaPuzzle>(1, false, p => { });
            Cabin.Click(screen);
            // After 1.1 seconds the checkmark shows only if DredgingRoomUnlocked was completed.
            // Pressing the only button solves the puzzle in that case only.
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(open, Get<GameObject>(Puzzle<CheckmarkCaptchaPuzzle>(), "checkmarkParent").activeSelf);
            Press(0);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(open, Solved);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheEmotionsPuzzleShowsItsButtonsAfterTheInstructionsAndNeedsTheRightOnesTicked()
        {
            Terminal<EmotionsCaptchaPuzzle>(5, true, p =>
            {
                Set(p, "emotionButtons", Three<CaptchaToggleButton>(p));
                // One question with a two-entry solution and three sprites, built through the
                // private EmotionQuestion type.
                Set(p, "questions", Questions(typeof(EmotionsCaptchaPuzzle), "EmotionQuestion", "questionText", "Which face is sad?",
                    "solution", new List<bool> { false, true }, "sprites", Sprites));
            });
            Cabin.Click(screen);
            EmotionsCaptchaPuzzle puzzle = Puzzle<EmotionsCaptchaPuzzle>();
            Assert.True(Get<TextMeshPro>(puzzle, "questionText").text == "Which face is sad?" && !Get<GameObject>(puzzle, "emotionsParent").activeSelf);
            // The emotion buttons stay hidden until button 4 is pressed.
            Press(4);
            Assert.True(Get<GameObject>(puzzle, "emotionsParent").activeSelf);
            // Button 1 followed by button 0 is rejected. After the half-second pause, buttons 2
            // and 3 followed by 0 solve it.
            Press(1, 0);
            Assert.True(Get<GameObject>(puzzle, "incorrectIcon").activeSelf);
            EngineHost.RunSeconds(0.5f);
            Press(2, 3, 0);
            Assert.True(Solved);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheImagesPuzzleIsSolvedByTickingTheMatchingImages()
        {
            Terminal<ImagesCaptchaPuzzle>(4, true, p =>
            {
                Set(p, "imageButtons", Three<ImageCaptchaButton>(p));
                // The solution ticks the first and third of the three images.
                Set(p, "imageCollections", Questions(typeof(ImagesCaptchaPuzzle), "ImageCollection",
                    "solution", new List<bool> { true, false, true }, "images", Sprites));
            });
            Cabin.Click(screen);
            // Button 1 then 0 does not solve it; after a half-second pause, 1, 3 and 0 do.
            Press(1, 0);
            Assert.False(Solved);
            EngineHost.RunSeconds(0.5f);
            Press(1, 3, 0);
            Assert.True(Solved);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheObjectPuzzleTurnsItsObjectTwentyDegreesAndPickingTheRightIconSolvesIt()
        {
            Terminal<Object3DCaptchaPuzzle>(7, false, p =>
            {
                Set(p, "iconRenderers", Three<MeshRenderer>(p).ToArray());
                // One question whose cube is a child of the puzzle, found by name under the
                // spawned puzzle below; icon 2 is the correct one.
                Set(p, "questions", Questions(typeof(Object3DCaptchaPuzzle), "ObjectQuestion", "object3D", BattleScene.Obj("Cube", p.transform),
                    "icons", new Texture[] { new Texture2D(), new Texture2D(), new Texture2D() }, "correctIconIndex", 2));
            });
            Cabin.Click(screen);
            // Button 2 turns the cube 20 degrees about y, and button 6 picks the icon that solves
            // it, since this puzzle has no confirm button.
            Press(2);
            Assert.Equal(20f, Puzzle<Object3DCaptchaPuzzle>().transform.Find("Cube").localEulerAngles.y, 1);
            Press(6);
            Assert.True(Solved);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheRotatePuzzleShowsConfirmOnceTurnedAndIsSolvedAtSixEighthsOfATurn()
        {
            Terminal<RotateCaptchaPuzzle>(3, true, p =>
            {
                Set(p, "iconRenderer", Cabin.Child<MeshRenderer>("Icon", p));
                // The only icon has start index 5, and the confirm frame is hidden before any
                // turn.
                Set(p, "startIndices", new[] { 5 });
                Set(p, "puzzleIcons", new Texture[] { new Texture2D() });
            });
            Cabin.Click(screen);
            RotateCaptchaPuzzle puzzle = Puzzle<RotateCaptchaPuzzle>();
            Assert.False(Get<SpriteRenderer>(puzzle, "confirmButtonFrame").gameObject.activeSelf);
            Press(2);
            Assert.True(Get<SpriteRenderer>(puzzle, "confirmButtonFrame").gameObject.activeSelf);
            // 270 degrees is six eighths of 360 (6 × 45), the angle at which button 0 confirms a
            // solve.
            Assert.Equal(270f, Get<Transform>(puzzle, "iconParent").localEulerAngles.z, 1);
            Press(0);
            Assert.True(Solved);
            AssertNoEngineErrors();
        }

        [Fact]
        public void LeavingTheLiftTerminalRidesDownToTheScrybesAndBackUpOnceTheyAreGone()
        {
            FactoryLift lift = null;
            DredgingRoomEncounter room = null;
            FactoryScrybes scrybes = null;
            Cabin c = Terminal<CheckmarkCaptchaPuzzle>(1, false, p => { }, b =>
            {
                lift = Cabin.Add<FactoryLift>("Lift", b.Seat);
                // The lift's top zone is the seat and its bottom zone the hall, and the test
                // terminal is its only lift screen.
                Set(lift, "topZone", b.Seat);
                Set(lift, "bottomZone", b.Hall);
                Set(lift, "liftPuzzleScreens", new List<PuzzleScreenInteractable> { screen });
                Wire(lift);
                // The dredging room comes from the lift's field once Wire has run. The scrybes
                // under it each get a wired animation controller and are then hidden.
                scrybes = (room = Get<DredgingRoomEncounter>(lift, "dredgingRoomEncounter")).GetComponentInChildren<FactoryScrybes>();
                scrybes.leshy = Wire(Cabin.Child<LeshyAnimationController>("Leshy", scrybes));
                scrybes.grimora = Wire(Cabin.Child<GrimoraAnimationController>("Grimora", scrybes));
                scrybes.magnificus = Wire(Cabin.Child<MagnificusAnimationController>("Magnificus", scrybes));
                scrybes.gameObject.SetActive(false);
            });
            Cabin.Click(screen);
            // Leaving the terminal with the down key starts the ride: movement locks and the lift
            // particles show.
            Cabin.Press(KeyCode.DownArrow);
            Assert.True(c.Player.MoveLocked && Get<GameObject>(lift, "liftParticles").activeSelf);
            // Eleven seconds later the player is in the bottom zone and the scrybes are shown.
            EngineHost.RunSeconds(11f);
            Assert.True(c.Player.CurrentZone == c.Hall && scrybes.gameObject.activeSelf);
            Cabin.Press(KeyCode.RightArrow);
            // The right key starts the scrybes scene, which is clicked through, bounded at 3000,
            // until the scrybes are hidden again.
            TableScene.RunClickingThrough(() => !scrybes.gameObject.activeSelf, 3000);
            Assert.Equal("candle_blowout", Get<Animator>(room, "candleAnim").CurrentStateName);
            // Within 1200 the Part3MetScrybes event completes and the player is back at the seat
            // with every lock released.
            Assert.True(EngineHost.RunUntil(() => Cabin.Done(StoryEvent.Part3MetScrybes), 1200) && c.Player.CurrentZone == c.Seat);
            Assert.False(c.Player.MoveLocked || c.Player.LookLocked || InteractionCursor.Instance.InteractionDisabled);
            AssertNoEngineErrors();
        }
    }
}
