/*
 * Tests for dialogue display. One group builds a TextDisplayer with a main camera, cursor, gamepad
 * input and eyelid screen effect, then plays named dialogue events. It checks the shown line, the
 * timing flags and the persistent play counts. The other group drives a SequentialText on a
 * TextMeshPro and checks per-character colour markup, inline codes and the completion events.
 */
using System.Collections.Generic;
using DiskCardGame;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests.Start
{
    /// <summary>
    /// The 3D dialogue box (TextDisplayer), the typewriter text (SequentialText) and the play counts of dialogue
    /// events.
    /// </summary>
    public class DialogueTests : EngineTest
    {
        private TextDisplayer displayer;
        private UnityEngine.UI.Text text;

        /// <summary>
        /// Every field TextDisplayer reads is injected by reflection. The style list is built with
        /// MakeGenericType because SpeakerTextStyle is a private nested type.
        /// </summary>
        private void BuildDisplayer()
        {
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("TextDisplayer");
                displayer = obj.AddComponent<TextDisplayer>();
                GameObject textObj = new GameObject("Text");
                textObj.transform.SetParent(obj.transform);
                text = textObj.AddComponent<UnityEngine.UI.Text>();
                Set(displayer, "textMesh", text);
                Set(displayer, "textAnimation", textObj.AddComponent<I2.TextAnimation.TextAnimation>());
                GameObject triangleParent = new GameObject("TriangleParent");
                triangleParent.transform.SetParent(obj.transform);
                GameObject triangle = new GameObject("Triangle");
                triangle.transform.SetParent(triangleParent.transform);
                Set(displayer, "triangleAnim", triangle.AddComponent<Animator>());
                Set(displayer, "triangleImage", triangleParent.AddComponent<UnityEngine.UI.Image>());
                GameObject shadow = new GameObject("Shadow");
                shadow.transform.SetParent(obj.transform);
                Set(displayer, "textShadow", shadow.AddComponent<UnityEngine.UI.Image>());
                System.Type style = typeof(TextDisplayer).GetNestedType("SpeakerTextStyle", System.Reflection.BindingFlags.NonPublic);
                Set(displayer, "defaultStyle", System.Activator.CreateInstance(style));
                Set(displayer, "alternateSpeakerStyles", System.Activator.CreateInstance(typeof(List<>).MakeGenericType(style)));

                GameObject camObj = new GameObject("Camera");
                camObj.tag = "MainCamera";
                Camera cam = camObj.AddComponent<Camera>();
                ViewManager views = camObj.AddComponent<ViewManager>();
                Set(views, "pixelCamera", cam);
                // The cursor is built so input-mode dialogue has an InteractionCursor to disable.
                StartScene.BuildCursor(cam);
                new GameObject("GamepadInput").AddComponent<GamepadInputHandler>();
                UIManager ui = new GameObject("UI").AddComponent<UIManager>();
                GameObject layer = new GameObject("Effects");
                layer.transform.SetParent(ui.transform);
                layer.AddComponent<ScreenEffectsLayer>();
                // The eyelid effect gets a MeshRenderer as its mask renderer so it can be driven
                // during dialogue.
                EyelidMaskEffect eyelids = layer.AddComponent<EyelidMaskEffect>();
                Set(eyelids, "maskRenderer", layer.AddComponent<MeshRenderer>());
            });
            EngineHost.RunFrame();
        }

        /// <summary>
        /// In timed mode a line stays up about 3 s. The box closes before the event finishes:
        /// hidden at 3.1 s but still playing. By 3.4 s the event has ended and has a play count of
        /// 1.
        /// </summary>
        [Fact]
        public void DialogueEventShowsEachLineForItsTimeAndCountsThePlay()
        {
            BuildDisplayer();
            displayer.StartCoroutine(displayer.PlayDialogueEvent("RecycleCardChoosing"));

            Assert.True(displayer.Displaying);
            Assert.Equal("CHOOSE A CARD TO RECYCLE.", text.text);
            EngineHost.RunSeconds(2.7f);
            Assert.True(displayer.PlayingEvent);
            Assert.Equal("CHOOSE A CARD TO RECYCLE.", text.text);
            EngineHost.RunSeconds(0.4f);
            Assert.False(displayer.Displaying);
            EngineHost.RunSeconds(0.3f);
            Assert.False(displayer.PlayingEvent);
            Assert.Equal(1, DialogueEventsData.GetEventRepeatCount("RecycleCardChoosing"));

            // Two overlapping plays still finish in order. The second play shows a different line.
            // After both end, the count is 3 in total.
            displayer.StartCoroutine(displayer.PlayDialogueEvent("RecycleCardChoosing"));
            displayer.StartCoroutine(displayer.PlayDialogueEvent("RecycleCardChoosing"));
            Assert.Equal("CHOOSE A CARD TO RECYCLE.", text.text);
            EngineHost.RunSeconds(3.2f);
            Assert.Equal("WHICH CARD GOES INTO THE MACHINE?", text.text);
            EngineHost.RunSeconds(3.5f);
            Assert.Equal(3, DialogueEventsData.GetEventRepeatCount("RecycleCardChoosing"));

            // An unknown event name does nothing and is not recorded as played.
            displayer.StartCoroutine(displayer.PlayDialogueEvent("NoSuchEvent"));
            Assert.False(displayer.PlayingEvent);
            Assert.False(DialogueEventsData.EventIsPlayed("NoSuchEvent"));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// In input mode the line waits indefinitely, here over 10 s, and the cursor stays locked.
        /// Pressing Return ends the event and unlocks the cursor.
        /// </summary>
        [Fact]
        public void InputModeWaitsForSelectWithTheCursorLockedThenReleasesIt()
        {
            BuildDisplayer();
            InteractionCursor cursor = InteractionCursor.Instance;
            displayer.StartCoroutine(displayer.PlayDialogueEvent("RecycleCardChoosing", TextDisplayer.MessageAdvanceMode.Input));
            EngineHost.RunSeconds(0.5f);
            Assert.True(cursor.InteractionDisabled);
            Assert.Equal("CHOOSE A CARD TO RECYCLE.", text.text);

            EngineHost.RunSeconds(10f);
            Assert.Equal("CHOOSE A CARD TO RECYCLE.", text.text);
            Input.TapKey(KeyCode.Return);
            EngineHost.RunSeconds(0.3f);

            Assert.False(displayer.PlayingEvent);
            Assert.False(cursor.InteractionDisabled);
            Assert.False(displayer.Displaying);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Characters not yet revealed are written with a fully transparent colour, and revealed
        /// ones with opaque black. Codes in brackets are stripped from the visible text: e raises
        /// an emotion, c sets or clears a colour, and w waits before the rest.
        /// </summary>
        [Fact]
        public void TypewriterRevealsOneCharacterAtATimeAndRunsItsCodes()
        {
            SequentialText typed = null;
            TextMeshPro mesh = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Typed");
                mesh = obj.AddComponent<TextMeshPro>();
                typed = obj.AddComponent<SequentialText>();
            });
            List<Emotion> emotions = new List<Emotion>();
            typed.EmotionChange += e => emotions.Add(e);
            bool completed = false;
            typed.CompletedLine += () => completed = true;

            typed.PlayMessage("Hi [e:Anger][c:R]you[c:][w:1]!");
            EngineHost.RunFrames(2);
            // Two frames in, the first character is revealed and the second is still hidden.
            Assert.StartsWith("<color=#000000FF>H</color><color=#00000000>i</color>", mesh.text);
            EngineHost.RunSeconds(0.5f);
            // StartScene.Shown gives the visible text. By 0.5 s "Hi you" is out, and the line is
            // not complete because the one-second wait is holding back the "!".
            Assert.Equal("Hi you", StartScene.Shown(mesh.text).Replace("!", ""));
            // The c:R code colours "you" with the red from GameColors.
            Assert.Contains("<color=#" + ColorUtility.ToHtmlStringRGBA(GameColors.Instance.red) + ">y</color>", mesh.text);
            Assert.Contains(Emotion.Anger, emotions);
            Assert.False(completed);

            // After the wait ends, the final character is revealed and CompletedLine fires.
            EngineHost.RunSeconds(1.2f);
            Assert.True(completed);
            Assert.False(typed.PlayingMessage);
            Assert.EndsWith("<color=#000000FF>!</color>", mesh.text);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SkippingShowsTheRestAtOnce()
        {
            SequentialText typed = null;
            TextMeshPro mesh = null;
            EngineHost.Build(() =>
            {
                GameObject obj = new GameObject("Typed");
                mesh = obj.AddComponent<TextMeshPro>();
                typed = obj.AddComponent<SequentialText>();
            });

            // The five-second wait is skipped along with the rest of the line.
            typed.PlayMessage("A long line to skip[w:5].");
            EngineHost.RunFrames(3);
            typed.SkipToEnd();
            EngineHost.RunFrames(3);

            Assert.False(typed.PlayingMessage);
            Assert.Equal("A long line to skip.", StartScene.Shown(mesh.text));
            // No fully transparent colour remains, so every character is revealed.
            Assert.DoesNotContain("00000000", mesh.text);
            AssertNoEngineErrors();
        }
    }
}
