using System.Collections.Generic;
using DiskCardGame;
using GBC;
using Tests.Battle;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class EndingTests : EngineTest
    {
        public override void Dispose()
        {
            PauseMenu.pausingDisabled = false;
            base.Dispose();
        }

        /// <summary>
        /// The camcorder of the start scene (Tests.Start.StartScene), which plays the story videos.
        /// </summary>
        private static VideoCameraRig Camcorder()
        {
            return (VideoCameraRig)typeof(Tests.Start.StartScene).GetMethod("BuildRig", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).Invoke(null, new object[] { null });
        }

        [Fact]
        public void TheEndingVideoPlaysThenTheCreditsRollAndTheGameCountsAsCompleted()
        {
            VideoCameraRig rig = null;
            LukeMurderedScene scene = null;
            BattleScene.Build(s =>
            {
                rig = Camcorder();
                scene = Cabin.Obj("LukeMurdered").AddComponent<LukeMurderedScene>();
                VideoClipData clip = ScriptableObject.CreateInstance<VideoClipData>();
                clip.clip = new UnityEngine.Video.VideoClip { length = 60.0 };
                Set(scene, "lukeMurderedClip", clip);
                CreditsDisplayer credits = Cabin.Child<CreditsDisplayer>("Credits", scene);
                CreditsData data = ScriptableObject.CreateInstance<CreditsData>();
                data.credits.Add(new CreditEntry("Name", "Role"));
                Set(credits, "creditsData", data);
                GameObject credit = Cabin.Obj("Credit");
                foreach (string text in new[] { "Title", "Name", "Link" })
                {
                    Cabin.Obj(text, credit.transform).AddComponent<UnityEngine.UI.Text>();
                }
                Set(credits, "creditObj", EngineHost.MakePrefab(credit));
                credits.gameObject.SetActive(false);
                Set(scene, "credits", credits);
                Cabin.Parts(scene, "gollyCreditsAnim");
            });
            EngineHost.RunSeconds(1f);
            Assert.True(rig.ViewingFootage);
            Assert.True(InteractionCursor.Instance.Hidden);
            Assert.False(StoryEventsData.EventCompleted(StoryEvent.FullGameCompleted));

            rig.FootageController.VideoPlayer.ReachLoopPoint();
            EngineHost.RunSeconds(3f);
            Assert.True(Get<CreditsDisplayer>(scene, "credits").gameObject.activeSelf);
            Assert.False(rig.gameObject.activeSelf);
            Assert.True(StoryEventsData.EventCompleted(StoryEvent.FullGameCompleted) && StoryEventsData.EventCompleted(StoryEvent.ChapterSelectUnlocked));
            Assert.Equal("gbc_battle_magnificus", AudioController.Instance.BaseLoopSource.clip.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MagnificusRaisesTheColumnsForTheDuelAndItsEndLoadsTheRedactedScene()
        {
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            MagnificusGameFlowManager flow = null;
            Cabin.BuildCrypt(null, "finale_magnificus", b =>
            {
                Tests.Pixel.SceneWiring.Wire(Cabin.Obj("Magnificus").AddComponent<MagnificusAnimationController>());
                Cabin.Obj("CameraEffects").AddComponent<DiskCardGame.CameraEffects>();
                Tests.Pixel.SceneWiring.Wire(Cabin.Child<ScreenGlitchEffect>("Glitch", Object.FindObjectOfType<ScreenEffectsLayer>()));
                flow = Cabin.Obj("MagnificusFlow").AddComponent<MagnificusGameFlowManager>();
                Set(flow, "combatBell", b.Battle.Bell);
                Set(flow, "startInFirstPerson", true);
                Tests.Pixel.SceneWiring.Wire(flow);
                Get<GameObject>(flow, "glitchModelSpawner").AddComponent<GlitchedModelSpawner>().gameObject.SetActive(false);
            });
            Transform playerColumn = Get<Transform>(flow, "playerColumn");
            Assert.Equal(-15.7f, playerColumn.position.y, 2);
            EngineHost.RunFrame();
            Assert.Equal(GameState.FirstPerson3D, flow.CurrentGameState);

            flow.OnReachedBattlefield();
            EngineHost.RunSeconds(32f);
            Assert.Equal(-1.34f, playerColumn.position.y, 2);
            Assert.Equal(0f, Get<Transform>(flow, "opponentColumn").position.y, 2);
            Assert.True(Get<GameObject>(flow, "duelDiskParent").activeSelf);
            Tests.Run.TableScene.RunClickingThrough(() => TurnManager.Instance.Opponent != null, 1200);
            Assert.IsType<FinaleWizardBattleOpponent>(TurnManager.Instance.Opponent);

            flow.TriggerBattleEnd();
            Assert.True(EngineHost.RunUntil(() => StoryEventsData.EventCompleted(StoryEvent.FinaleMagnificusCompleted), 60 * 40));
            Assert.False(Get<GameObject>(flow, "cardbattleParent").activeSelf || AudioController.Instance.BaseLoopSource.loop);
            EngineHost.RunSeconds(3.5f);
            Assert.Equal("finale_redacted", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void TheRedactedWalkGlitchesAtEachWrapUntilTheOldCardIsClickedThenTheVideoLeadsToTheCredits()
        {
            FinaleRedactedScene scene = null;
            DialogueNPC woodcarver = null;
            Tests.Pixel.PixelWorldScene w = Tests.Pixel.PixelWorldScene.Load("finale_redacted", world =>
            {
                Set(Tests.Pixel.SceneWiring.Wire(Cabin.Obj("FinaleDeletionCanvas").AddComponent<FinaleDeletionWindowManager>()), "deleteTimingCurve", new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 1f)));
                scene = Cabin.Obj("Redacted").AddComponent<FinaleRedactedScene>();
                woodcarver = Tests.Pixel.PixelWorldScene.MakeVolume<DialogueNPC>("Woodcarver", n => Set(n, "dialogueId", "StoatIntro"));
                Set(scene, "woodcarverEvent", woodcarver.gameObject);
                Set(scene, "woodcarverNPC", woodcarver.transform);
                Set(scene, "oldDataWindows", new List<Transform> { Cabin.Obj("Window").transform });
                Set(scene, "redactedBars", new List<GameObject> { Cabin.Obj("Bar0"), Cabin.Obj("Bar1"), Cabin.Obj("Bar2"), Cabin.Obj("Bar3") });
                VideoClipData clip = ScriptableObject.CreateInstance<VideoClipData>();
                clip.clip = new UnityEngine.Video.VideoClip { length = 30.0 };
                Set(scene, "hammerSmashVideoClip", clip);
                Tests.Pixel.SceneWiring.Wire(scene);
                ScreenEdgesWrapMovement wrap = Get<ScreenEdgesWrapMovement>(scene, "movementWrap");
                foreach (string edge in new[] { "topEdge", "bottomEdge", "leftEdge", "rightEdge" })
                {
                    Get<Transform>(wrap, edge).position = (edge == "topEdge" ? Vector3.up : edge == "bottomEdge" ? Vector3.down : edge == "leftEdge" ? Vector3.left : Vector3.right) * 5f;
                }
                Get<MainInputInteractable>(scene, "oldDataInteractable").gameObject.SetActive(false);
                Set(Object.FindObjectOfType<FootageController>(), "videoRenderTexture", new RenderTexture(320, 240, 0));
            });
            EngineHost.RunFrames(2);
            Assert.True(InteractionCursor.Instance.Hidden && !w.Player.gameObject.activeSelf);
            Input.TapKey(KeyCode.A);
            EngineHost.RunSeconds(1f);
            Assert.True(w.Player.gameObject.activeSelf);
            for (int wrapCount = 0; wrapCount < 4; wrapCount++)
            {
                if (wrapCount == 2)
                {
                    Assert.True(woodcarver.gameObject.activeSelf);
                    w.Use(woodcarver);
                    w.RunUntil(() => !woodcarver.gameObject.activeSelf);
                }
                w.Player.transform.position = Vector3.up * 6f;
                EngineHost.RunFrames(2);
                Assert.Equal(-4.95f, w.Player.transform.position.y, 2);
            }
            MainInputInteractable card = Get<MainInputInteractable>(scene, "oldDataInteractable");
            EngineHost.RunSeconds(3f);
            Assert.True(Get<AudioSource>(scene, "oldDataAudio").volume >= 0.25f);
            Assert.True(card.gameObject.activeSelf && w.Player == null);
            Tests.Pixel.PixelWorldScene.Click(card);
            EngineHost.RunSeconds(16f);
            Assert.True(VideoCameraRig.Instance.ViewingFootage && VideoCameraRig.Instance.FootageController.VideoPlayer.isPlaying);
            VideoCameraRig.Instance.FootageController.VideoPlayer.ReachLoopPoint();
            EngineHost.RunSeconds(13.5f);
            Assert.Equal("Credits", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
