using System;
using System.Collections.Generic;
using DiskCardGame;
using Tests.Run;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class CaptchaTests : RunTest
    {
        private PuzzleScreenInteractable screen;

        /// <summary>
        /// A terminal at the seat whose puzzle prefab holds T (set up by setup) and whose
        /// interactables prefab holds the number of buttons given; confirm adds the confirm button.
        /// </summary>
        private Cabin Terminal<T>(int buttons, bool confirm, Action<T> setup, Action<Cabin> extra = null) where T : CaptchaPuzzle
        {
            return Cabin.Build(b =>
            {
                screen = Cabin.Add<PuzzleScreenInteractable>("Terminal", b.Seat);
                Set(screen, "cameraPosMarker", screen.transform);
                Set(screen, "terminalEmissiveRenderers", new List<Renderer> { screen.gameObject.AddComponent<MeshRenderer>() });
                Set(screen, "puzzleContentParent", screen.transform);
                Set(screen, "interactables3DParent", screen.transform);
                T puzzle = Cabin.Obj("Puzzle").AddComponent<T>();
                foreach (string part in new[] { "contentParent", "puzzleParent", "completedIcon", "incorrectIcon" })
                {
                    Set(puzzle, part, Cabin.Obj(part, puzzle.transform));
                }
                if (confirm)
                {
                    Set(puzzle, "confirmButtonFrame", Cabin.Child<SpriteRenderer>("Confirm", puzzle));
                    Set(puzzle, "confirmButtonText", Cabin.Child<TextMeshPro>("ConfirmText", puzzle));
                }
                setup(puzzle);
                Set(screen, "puzzlePrefab", EngineHost.MakePrefab(puzzle.gameObject));
                CaptchaPuzzleInteractables set = Cabin.Obj("Buttons").AddComponent<CaptchaPuzzleInteractables>();
                set.interactables = new List<GenericMainInputInteractable>();
                for (int i = 0; i < buttons; i++)
                {
                    set.interactables.Add(Cabin.Add<GenericMainInputInteractable>("Button" + i, b.Seat, parent: set.transform));
                }
                Set(screen, "puzzleInteractablesPrefab", EngineHost.MakePrefab(set.gameObject));
                extra?.Invoke(b);
            }).EnterFirstPerson();
        }

        private T Puzzle<T>() where T : CaptchaPuzzle
        {
            return (T)Get<CaptchaPuzzle>(screen, "puzzle");
        }

        private void Press(int button, int times = 1)
        {
            for (int i = 0; i < times; i++)
            {
                Cabin.Click(Get<CaptchaPuzzleInteractables>(screen, "puzzleInteractables").interactables[button]);
            }
            EngineHost.RunSeconds(0.2f);
        }

        private static GameObject[] Objects(Component parent, int count)
        {
            GameObject[] objects = new GameObject[count];
            for (int i = 0; i < count; i++)
            {
                objects[i] = Cabin.Obj("Object" + i, parent.transform);
            }
            return objects;
        }

        private static void MathParts(MathCaptchaPuzzle p, params int[] solutions)
        {
            Set(p, "questionObjects", Objects(p, solutions.Length));
            Set(p, "solutions", solutions);
            foreach (string part in new[] { "numberText", "plusButtonText", "minusButtonText" })
            {
                Set(p, part, Cabin.Child<TextMeshPro>(part, p));
            }
            Set(p, "plusButton", Cabin.Child<SpriteRenderer>("Plus", p));
            Set(p, "minusButton", Cabin.Child<SpriteRenderer>("Minus", p));
        }

        [Fact]
        public void AWrongAnswerSendsTheTerminalPuzzleBackToItsFirstPhaseAndTheLastOneLightsTheTerminal()
        {
            Cabin c = Terminal<MathCaptchaPuzzle>(3, true, p => MathParts(p, 2, 1));
            Cabin.Click(screen);
            MathCaptchaPuzzle math = Puzzle<MathCaptchaPuzzle>();
            GameObject[] questions = Get<GameObject[]>(math, "questionObjects");
            Press(1, 2);
            Press(0);
            Assert.True(questions[1].activeSelf && !questions[0].activeSelf);
            Press(0);
            Assert.True(Get<GameObject>(math, "incorrectIcon").activeSelf && questions[0].activeSelf);

            EngineHost.RunSeconds(0.5f);
            Press(1, 2);
            Press(0);
            Press(1);
            Press(0);
            Assert.True(Get<GameObject>(math, "completedIcon").activeSelf);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            EngineHost.RunSeconds(0.5f);
            Assert.False(screen.Zoomed || c.Player.MoveLocked);
            Assert.True(Get<List<Renderer>>(screen, "terminalEmissiveRenderers")[0].material.IsKeywordEnabled("_EMISSION"));
            EngineHost.RunSeconds(3f);
            Assert.True(math == null);

            Cabin.Click(screen);
            Assert.True(Get<GameObject>(Puzzle<MathCaptchaPuzzle>(), "completedIcon").activeSelf);
            Assert.True(Get<CaptchaPuzzleInteractables>(screen, "puzzleInteractables") == null);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A list of one entry of the puzzle's private serialized question type, its fields set
        /// in pairs of name and value.
        /// </summary>
        private static System.Collections.IList Questions(Type puzzle, string type, params object[] fields)
        {
            Type nested = puzzle.GetNestedType(type, System.Reflection.BindingFlags.NonPublic);
            object entry = Activator.CreateInstance(nested);
            for (int i = 0; i < fields.Length; i += 2)
            {
                nested.GetField((string)fields[i]).SetValue(entry, fields[i + 1]);
            }
            System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(nested));
            list.Add(entry);
            return list;
        }

        private static List<T> Toggles<T>(Component parent) where T : CaptchaToggleButton
        {
            List<T> toggles = new List<T>();
            for (int i = 0; i < 3; i++)
            {
                toggles.Add(Cabin.Child<T>("Toggle" + i, parent));
                Set(toggles[i], "mainRenderer", toggles[i].gameObject.AddComponent<SpriteRenderer>());
                Set(toggles[i], "checkmark", Cabin.Child<SpriteRenderer>("Check", toggles[i]));
                if (toggles[i] is ImageCaptchaButton)
                {
                    Set(toggles[i], "image", Cabin.Child<SpriteRenderer>("Image", toggles[i]));
                }
            }
            return toggles;
        }

        [Fact]
        public void TheMathCounterStopsAtZeroAndReaching666QuitsTheGame()
        {
            Terminal<MathCaptchaPuzzle>(3, true, p => MathParts(p, 1));
            Cabin.Click(screen);
            Press(2);
            Assert.Equal("0", Get<TextMeshPro>(Puzzle<MathCaptchaPuzzle>(), "numberText").text);
            Set(Puzzle<MathCaptchaPuzzle>(), "currentNum", 665);
            Assert.False(EngineHost.QuitRequested);
            Press(1);
            Assert.True(EngineHost.QuitRequested);
        }

        private static void Checkmark(CheckmarkCaptchaPuzzle p)
        {
            foreach (string part in new[] { "preNetworkParent", "checkmarkParent" })
            {
                Set(p, part, Cabin.Obj(part, p.transform));
            }
            Set(p, "checkMark", Cabin.Child<SpriteRenderer>("Tick", p));
            Set(p, "checkMarkFrame", Cabin.Child<SpriteRenderer>("Frame", p));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void TheCheckmarkBoxOnlyAppearsOnceTheDredgingRoomIsOpenAndOneTickSolvesIt(bool dredgingRoomOpen)
        {
            if (dredgingRoomOpen)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.DredgingRoomUnlocked);
            }
            Terminal<CheckmarkCaptchaPuzzle>(1, false, Checkmark);
            Cabin.Click(screen);
            EngineHost.RunSeconds(1.1f);
            Assert.Equal(dredgingRoomOpen, Get<GameObject>(Puzzle<CheckmarkCaptchaPuzzle>(), "checkmarkParent").activeSelf);
            Press(0);
            EngineHost.RunSeconds(0.6f);
            Assert.Equal(dredgingRoomOpen, StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheEmotionsPuzzleShowsItsButtonsAfterTheInstructionsAndNeedsTheRightOnesTicked()
        {
            Terminal<EmotionsCaptchaPuzzle>(5, true, p =>
            {
                Set(p, "instructionsText", Cabin.Obj("Instructions", p.transform));
                Set(p, "emotionsParent", Cabin.Obj("Emotions", p.transform));
                Set(p, "questionText", Cabin.Child<TextMeshPro>("Question", p));
                Set(p, "emotionButtons", Toggles<CaptchaToggleButton>(p));
                Set(p, "questions", Questions(typeof(EmotionsCaptchaPuzzle), "EmotionQuestion", "questionText", "Which face is sad?",
                    "solution", new List<bool> { false, true, false }, "sprites", new List<Sprite> { new Sprite(), new Sprite(), new Sprite() }));
            });
            Cabin.Click(screen);
            EmotionsCaptchaPuzzle puzzle = Puzzle<EmotionsCaptchaPuzzle>();
            Assert.Equal("Which face is sad?", Get<TextMeshPro>(puzzle, "questionText").text);
            Assert.False(Get<GameObject>(puzzle, "emotionsParent").activeSelf);
            Press(4);
            Assert.True(Get<GameObject>(puzzle, "emotionsParent").activeSelf);
            Press(1);
            Press(0);
            Assert.True(Get<GameObject>(puzzle, "incorrectIcon").activeSelf);
            EngineHost.RunSeconds(0.5f);
            Press(2);
            Press(0);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheImagesPuzzleIsSolvedByTickingTheMatchingImages()
        {
            Terminal<ImagesCaptchaPuzzle>(4, true, p =>
            {
                Set(p, "imageButtons", Toggles<ImageCaptchaButton>(p));
                Set(p, "imageCollections", Questions(typeof(ImagesCaptchaPuzzle), "ImageCollection",
                    "solution", new List<bool> { true, false, true }, "images", new List<Sprite> { new Sprite(), new Sprite(), new Sprite() }));
            });
            Cabin.Click(screen);
            Press(1);
            Press(3);
            Press(3);
            Press(0);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            EngineHost.RunSeconds(0.5f);
            Press(1);
            Press(3);
            Press(0);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheObjectPuzzleTurnsItsObjectTwentyDegreesAndPickingTheRightIconSolvesIt()
        {
            GameObject cube = null;
            Terminal<Object3DCaptchaPuzzle>(7, false, p =>
            {
                foreach (string arrow in new[] { "rotateXPlusArrow", "rotateXMinusArrow", "rotateYPlusArrow", "rotateYMinusArrow" })
                {
                    Set(p, arrow, Cabin.Child<SpriteRenderer>(arrow, p));
                }
                Set(p, "iconFrames", new[] { Cabin.Child<SpriteRenderer>("Frame0", p), Cabin.Child<SpriteRenderer>("Frame1", p), Cabin.Child<SpriteRenderer>("Frame2", p) });
                Set(p, "iconRenderers", new Renderer[] { Cabin.Child<MeshRenderer>("Icon0", p), Cabin.Child<MeshRenderer>("Icon1", p), Cabin.Child<MeshRenderer>("Icon2", p) });
                cube = Cabin.Obj("Cube", p.transform);
                Set(p, "questions", Questions(typeof(Object3DCaptchaPuzzle), "ObjectQuestion", "object3D", cube,
                    "icons", new Texture[] { new Texture2D(), new Texture2D(), new Texture2D() }, "correctIconIndex", 2));
            });
            Cabin.Click(screen);
            Press(2);
            Transform shown = Puzzle<Object3DCaptchaPuzzle>().transform.Find("Cube");
            Assert.Equal(20f, shown.localEulerAngles.y, 1);
            Press(6);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheRotatePuzzleShowsConfirmOnceTurnedAndIsSolvedAtSixEighthsOfATurn()
        {
            Terminal<RotateCaptchaPuzzle>(3, true, p =>
            {
                Set(p, "leftArrow", Cabin.Child<SpriteRenderer>("Left", p));
                Set(p, "rightArrow", Cabin.Child<SpriteRenderer>("Right", p));
                Set(p, "iconParent", Cabin.Obj("IconParent", p.transform).transform);
                Set(p, "iconRenderer", Cabin.Child<MeshRenderer>("Icon", p));
                Set(p, "startIndices", new[] { 5 });
                Set(p, "puzzleIcons", new Texture[] { new Texture2D() });
            });
            Cabin.Click(screen);
            RotateCaptchaPuzzle puzzle = Puzzle<RotateCaptchaPuzzle>();
            Assert.False(Get<SpriteRenderer>(puzzle, "confirmButtonFrame").gameObject.activeSelf);
            Press(2);
            Assert.True(Get<SpriteRenderer>(puzzle, "confirmButtonFrame").gameObject.activeSelf);
            Assert.Equal(270f, Get<Transform>(puzzle, "iconParent").localEulerAngles.z, 1);
            Press(0);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.CaptchaPuzzle1Complete));
            AssertNoEngineErrors();
        }

        private static T Scrybe<T>(FactoryScrybes scrybes, string name) where T : OpponentAnimationController
        {
            T scrybe = Cabin.Child<T>(name, scrybes);
            Set(scrybe, "headAnim", scrybe.gameObject.AddComponent<Animator>());
            return scrybe;
        }

        [Fact]
        public void LeavingTheLiftTerminalRidesDownToTheScrybesAndBackUpOnceTheyAreGone()
        {
            FactoryLift lift = null;
            FactoryScrybes scrybes = null;
            Cabin c = Terminal<CheckmarkCaptchaPuzzle>(1, false, Checkmark, b =>
            {
                lift = Cabin.Add<FactoryLift>("Lift", b.Seat);
                Set(lift, "topZone", b.Seat);
                Set(lift, "bottomZone", b.Hall);
                Set(lift, "liftDoors", Cabin.Child<FactoryPoweredDevice>("Doors", lift));
                Set(lift, "liftParticles", Cabin.Obj("Particles", lift.transform));
                Set(lift, "disableDuringLift", new List<GameObject>());
                Set(lift, "liftPuzzleScreens", new List<PuzzleScreenInteractable> { screen });
                DredgingRoomEncounter encounter = Cabin.Child<DredgingRoomEncounter>("Encounter", lift);
                Set(encounter, "candleAnim", Cabin.Child<Animator>("Candle", encounter));
                Set(encounter, "scrybesLight", Cabin.Child<Light>("ScrybesLight", encounter));
                scrybes = Cabin.Child<FactoryScrybes>("Scrybes", encounter);
                scrybes.leshy = Scrybe<LeshyAnimationController>(scrybes, "Leshy");
                Set(scrybes.leshy, "eyesAnim", Cabin.Child<Animator>("Eyes", scrybes.leshy));
                scrybes.grimora = Scrybe<GrimoraAnimationController>(scrybes, "Grimora");
                scrybes.magnificus = Scrybe<MagnificusAnimationController>(scrybes, "Magnificus");
                scrybes.gameObject.SetActive(false);
                Set(encounter, "scrybes", scrybes);
                Set(lift, "dredgingRoomEncounter", encounter);
            });
            Cabin.Click(screen);
            Cabin.Press(KeyCode.DownArrow);
            Assert.True(c.Player.MoveLocked && Get<GameObject>(lift, "liftParticles").activeSelf);
            EngineHost.RunSeconds(11f);
            Assert.Equal(c.Hall, c.Player.CurrentZone);
            Assert.True(scrybes.gameObject.activeSelf);
            Cabin.Press(KeyCode.RightArrow);
            Assert.True(c.Player.LookLocked);
            TableScene.RunClickingThrough(() => !scrybes.gameObject.activeSelf, 3000);
            Assert.Equal("candle_blowout", Get<Animator>(lift.GetComponentInChildren<DredgingRoomEncounter>(), "candleAnim").CurrentStateName);
            Assert.True(EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.Part3MetScrybes), 1200));
            Assert.Equal(c.Seat, c.Player.CurrentZone);
            Assert.False(c.Player.MoveLocked || c.Player.LookLocked || InteractionCursor.Instance.InteractionDisabled);
            AssertNoEngineErrors();
        }
    }
}
