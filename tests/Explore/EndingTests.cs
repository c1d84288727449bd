/*
 * Drives three end-of-game sequences in the test engine and checks their results. The first plays
 * the ending video and then rolls the credits. The second raises the duel columns, and the duel's
 * end loads the next scene. The third is a wrapping walk that ends in a video and the credits
 * scene. Each test builds its scene in a setup callback that adds the component and fills its
 * private fields with Set. It then advances time with EngineHost and asserts on story events,
 * active objects and the active scene name. The two video tests share VideoScene and Clip, and
 * they end the clip early with ReachLoopPoint.
 */
using System.Linq;
using DiskCardGame;
using Tests.Battle;
using GBC;
using Tests.Pixel;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Explore
{
    public class EndingTests : EngineTest
    {
        /// <summary>
        /// Returns a new descriptor on each call, wrapping a 30-second clip. The tests never wait
        /// out those 30 seconds; they jump to the end with ReachLoopPoint.
        /// </summary>
        private static VideoClipData Clip()
        {
            return new VideoClipData { clip = new UnityEngine.Video.VideoClip { length = 30.0 } };
        }

        // The pixel world's camcorder and cursor (Tests.Pixel.PixelWorldScene) and the setup's objects.
        private static PixelWorldScene VideoScene(string name, System.Action setup)
        {
            // The caller's setup runs first, so the footage controller is looked up afterwards. It
            // must exist by then, either in the loaded world or created by setup, or
            // FindObjectOfType yields null.
            return PixelWorldScene.Load(name, w =>
            {
                setup();
                // A 320 by 240 target with a depth of 0, meaning no depth buffer.
                Set(Object.FindObjectOfType<FootageController>(), "videoRenderTexture", new RenderTexture(320, 240, 0));
            });
        }

        [Fact]
        public void TheEndingVideoPlaysThenTheCreditsRollAndTheGameCountsAsCompleted()
        {
            // Captured by the setup closure so the body can read the scene's credits field after
            // loading.
            LukeMurderedScene scene = null;
            VideoScene("Ending", () =>
            {
                scene = BattleScene.Obj("LukeMurdered").AddComponent<LukeMurderedScene>();
                Set(scene, "lukeMurderedClip", Clip());
                CreditsDisplayer credits = Cabin.Child<CreditsDisplayer>("Credits", scene);
                CreditsData data = ScriptableObject.CreateInstance<CreditsData>();
                // One entry, so the displayer has at least one credit to roll.
                data.credits.Add(new CreditEntry("Name", "Role"));
                Set(credits, "creditsData", data);
                Set(credits, "creditObj", EngineHost.MakePrefab(BattleScene.Obj("Credit")));
                // Gives the credit prefab three Text children named Title, Name and Link before
                // the displayer is ever active.
                new[] { "Title", "Name", "Link" }.ToList().ForEach(t => Cabin.Child<UnityEngine.UI.Text>(t, Get<GameObject>(credits, "creditObj").transform));
                // The credits start hidden, and the later assertion expects the scene to show them
                // only after the video ends.
                credits.gameObject.SetActive(false);
                Set(scene, "credits", credits);
                Cabin.Parts(scene, "gollyCreditsAnim");
            });
            // One second in, the footage is showing and the cursor is hidden. The game must not
            // count as completed yet, because completion waits for the video's end.
            EngineHost.RunSeconds(1f);
            VideoCameraRig rig = VideoCameraRig.Instance;
            Assert.True(rig.ViewingFootage && InteractionCursor.Instance.Hidden);
            Assert.False(Cabin.Done(StoryEvent.FullGameCompleted));

            // Forces the clip's end instead of waiting 30 seconds. The next 3 seconds give the
            // scene time to hide the camera rig, show the credits and record both story events.
            rig.FootageController.VideoPlayer.ReachLoopPoint();
            EngineHost.RunSeconds(3f);
            Assert.True(Get<CreditsDisplayer>(scene, "credits").gameObject.activeSelf && !rig.gameObject.activeSelf && Cabin.Done(StoryEvent.ChapterSelectUnlocked));
            Assert.True(Cabin.Done(StoryEvent.FullGameCompleted));
            Assert.Equal("gbc_battle_magnificus", AudioController.Instance.BaseLoopSource.clip.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MagnificusRaisesTheColumnsForTheDuelAndItsEndLoadsTheRedactedScene()
        {
            // Learned before the table is built, so the duel starts from a save that already knows
            // the opponent queue.
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            MagnificusGameFlowManager flow = null;
            Cabin.BuildOnTable("finale_magnificus", b =>
            {
                Wire(BattleScene.Obj("Magnificus").AddComponent<MagnificusAnimationController>());
                BattleScene.Obj("CameraEffects").AddComponent<DiskCardGame.CameraEffects>();
                Wire(Cabin.Child<ScreenGlitchEffect>("Glitch", Object.FindObjectOfType<ScreenEffectsLayer>()));
                flow = BattleScene.Obj("MagnificusFlow").AddComponent<MagnificusGameFlowManager>();
                Set(flow, "combatBell", b.Battle.Bell);
                Set(flow, "startInFirstPerson", true);
                Wire(flow);
                Get<GameObject>(flow, "glitchModelSpawner").AddComponent<GlitchedModelSpawner>().gameObject.SetActive(false);
            });
            Transform playerColumn = Get<Transform>(flow, "playerColumn");
            // Before the battlefield is reached, the player's column sits low at y -15.7, compared
            // to 2 decimals.
            Assert.Equal(-15.7f, playerColumn.position.y, 2);

            // After arrival and 32 seconds, the player's column has risen to -1.34 and the
            // opponent's column to 0.
            flow.OnReachedBattlefield();
            EngineHost.RunSeconds(32f);
            Assert.Equal(-1.34f, playerColumn.position.y, 2);
            Assert.Equal(0f, Get<Transform>(flow, "opponentColumn").position.y, 2);
            // Clicks through the dialogue with a limit of 1200 until an opponent exists, which
            // must be the finale wizard.
            Tests.Run.TableScene.RunClickingThrough(() => TurnManager.Instance.Opponent != null, 1200);
            Assert.IsType<FinaleWizardBattleOpponent>(TurnManager.Instance.Opponent);

            flow.TriggerBattleEnd();
            // Waits with a limit of 60 * 40 = 2400 for the completion event. The battle parent is
            // already hidden by then, and 3.5 more seconds load the next scene.
            Assert.True(EngineHost.RunUntil(() => Cabin.Done(StoryEvent.FinaleMagnificusCompleted), 60 * 40));
            Assert.False(Get<GameObject>(flow, "cardbattleParent").activeSelf);
            EngineHost.RunSeconds(3.5f);
            Assert.Equal("finale_redacted", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheRedactedWalkGlitchesAtEachWrapThenTheOldCardLeadsToTheVideoAndCredits()
        {
            FinaleRedactedScene scene = null;
            DialogueNPC woodcarver = null;
            PixelWorldScene w = VideoScene("finale_redacted", () =>
            {
                // A curve with a single key at (0, 1) evaluates to 1 at every time, giving a flat
                // deletion timing.
                Set(Wire(BattleScene.Obj("FinaleDeletionCanvas").AddComponent<FinaleDeletionWindowManager>()), "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 1f)));
                scene = BattleScene.Obj("Redacted").AddComponent<FinaleRedactedScene>();
                woodcarver = PixelWorldScene.MakeVolume<DialogueNPC>("Woodcarver", n => Set(n, "dialogueId", "StoatIntro"));
                Set(scene, "woodcarverEvent", woodcarver.gameObject);
                Set(scene, "woodcarverNPC", woodcarver.transform);
                Set(scene, "hammerSmashVideoClip", Clip());
                Wire(scene);
                ScreenEdgesWrapMovement wrap = Get<ScreenEdgesWrapMovement>(scene, "movementWrap");
                // The edges sit at y 5 and -5, so the walk wraps across a 10-unit span.
                Get<Transform>(wrap, "topEdge").position = Vector3.up * 5f;
                Get<Transform>(wrap, "bottomEdge").position = Vector3.down * 5f;
                // The old data card starts hidden; the test expects it to be shown only after the
                // fourth wrap.
                Get<MainInputInteractable>(scene, "oldDataInteractable").gameObject.SetActive(false);
            });
            // The player stays inactive until A is held for one second.
            EngineHost.RunFrames(2);
            Assert.False(w.Player.gameObject.activeSelf);
            Cabin.Press(KeyCode.A, 1f);
            Assert.True(w.Player.gameObject.activeSelf);
            // Four wraps in total. Before the third (wrapCount 2), the woodcarver must be present,
            // and it is used until it disappears.
            for (int wrapCount = 0; wrapCount < 4; wrapCount++)
            {
                if (wrapCount == 2)
                {
                    Assert.True(woodcarver.gameObject.activeSelf);
                    w.Use(woodcarver);
                    w.RunUntil(() => !woodcarver.gameObject.activeSelf);
                }
                // Placing the player one unit past the top edge (y 6) should wrap them to -4.95,
                // which is 0.05 inside the bottom edge at -5.
                w.Player.transform.position = Vector3.up * 6f;
                EngineHost.RunFrames(2);
                Assert.Equal(-4.95f, w.Player.transform.position.y, 2);
            }
            MainInputInteractable card = Get<MainInputInteractable>(scene, "oldDataInteractable");
            EngineHost.RunSeconds(3f);
            // The player compares equal to null here because the object has been destroyed, which
            // is Unity's null comparison.
            Assert.True(card.gameObject.activeSelf && w.Player == null);
            PixelWorldScene.Click(card);
            EngineHost.RunSeconds(16f);
            Assert.True(VideoCameraRig.Instance.ViewingFootage && VideoCameraRig.Instance.FootageController.VideoPlayer.isPlaying);
            VideoCameraRig.Instance.FootageController.VideoPlayer.ReachLoopPoint();
            // After the forced video end, 13.5 seconds lead to the Credits scene.
            EngineHost.RunSeconds(13.5f);
            Assert.Equal("Credits", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
