/*
 * Checks player movement and the trigger volumes of the overworld. Movement tests hold keys
 * through Input and advance engine time, then compare distance moved, facing and what the save
 * records. Volume tests build a volume in the scene callback, enter or use it, and watch the
 * messages, player lock and events that follow. Where state must last, the test reloads the scene
 * and checks again.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// Walking indoors, scripted walks, the screen-edge wrap and the volumes the player walks
    /// into or uses.
    /// </summary>
    public class OverworldTests : EngineTest
    {
        /// <summary>
        /// Holding D for one second should move about 0.75 units east, accepted between 0.72 and
        /// 0.76. Pressing W while D is held turns movement up, and releasing W goes back to right.
        /// Once both keys are up, the stopped position and East facing are in the save.
        /// </summary>
        [Fact]
        public void WalkingMovesAtThreeQuartersAUnitASecondTheNewestPressWinsAndTheSaveFollows()
        {
            PixelWorldScene scene = PixelWorldScene.Load();
            EngineHost.RunFrame();
            Vector3 start = scene.Player.transform.position;

            Input.SetKey(KeyCode.D, true);
            EngineHost.RunSeconds(1f);
            Assert.InRange(scene.Player.transform.position.x - start.x, 0.72f, 0.76f);
            Assert.Equal(LookDirection.East, scene.Player.Facing);

            Input.SetKey(KeyCode.W, true);
            EngineHost.RunFrames(2);
            Assert.Equal(Vector3.up, scene.Player.MoveDir);
            Input.SetKey(KeyCode.W, false);
            EngineHost.RunFrames(2);
            Assert.Equal(Vector3.right, scene.Player.MoveDir);
            Input.SetKey(KeyCode.D, false);
            EngineHost.RunFrames(2);

            Assert.False(scene.Player.Moving);
            Assert.Equal((Vector2)scene.Player.transform.position, SaveData.Data.overworldIndoorPosition);
            Assert.Equal(LookDirection.East, SaveData.Data.overworldIndoorLookDirection);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SavedPositionAndFacingComeBackOnLoadAndSortOrderFollowsHeight()
        {
            // Written to the save before the scene loads, so the player must start there.
            SaveData.Data.overworldIndoorPosition = new Vector2(1f, 1.25f);
            SaveData.Data.overworldIndoorLookDirection = LookDirection.West;
            PixelWorldScene scene = PixelWorldScene.Load();
            EngineHost.RunFrame();

            Assert.Equal(new Vector2(1f, 1.25f), (Vector2)scene.Player.transform.position);
            Assert.Equal(LookDirection.West, scene.Player.Facing);
            SetOverworldSortOrder sort = scene.Player.GetComponent<SetOverworldSortOrder>();
            Set(sort, "rendererToSort", Get<SpriteRenderer>(scene.PlayerAnim, "character"));
            sort.SetSortOrder();
            // At y 1.25 the expected order is -125, which is 1.25 times -100.
            Assert.Equal(-125, Get<SpriteRenderer>(scene.PlayerAnim, "character").sortingOrder);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// PushPlayer disables input and the player's collider. After half a second the player has
        /// moved 0.25 to 0.27 right, and input and collider are back on.
        /// </summary>
        [Fact]
        public void PushWalksTheVectorWithInputAndCollisionOff()
        {
            PushPlayerInDirection push = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s => push = new GameObject("Push").AddComponent<PushPlayerInDirection>());
            EngineHost.RunFrame();
            float startX = scene.Player.transform.position.x;

            push.PushPlayer();
            EngineHost.RunFrames(3);
            Assert.False(scene.Player.enabled);
            Assert.False(scene.Player.GetComponent<Collider2D>().enabled);
            // Enabling the player mid-push must not give control back, as the next assert shows.
            scene.Player.SetEnabled(true);
            Assert.False(scene.Player.enabled);
            EngineHost.RunSeconds(0.5f);

            Assert.InRange(scene.Player.transform.position.x - startX, 0.25f, 0.27f);
            Assert.True(scene.Player.enabled);
            Assert.True(scene.Player.GetComponent<Collider2D>().enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The edges sit at x ±2 and y ±2. At x -3, past the left edge, the player comes in at x
        /// 1.95, 0.05 inside the right edge, and West is reported. At y 3 they come in at y -1.95
        /// and North is reported.
        /// </summary>
        [Theory]
        [InlineData(-3f, 0f, 1.95f, 0f, LookDirection.West)]
        [InlineData(0f, 3f, 0f, -1.95f, LookDirection.North)]
        public void PastAnEdgeThePlayerComesInJustInsideTheOppositeOne(float x, float y, float wrappedX, float wrappedY, LookDirection from)
        {
            ScreenEdgesWrapMovement wrap = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                wrap = Wire(new GameObject("Wrap").AddComponent<ScreenEdgesWrapMovement>());
                Get<Transform>(wrap, "leftEdge").position = new Vector3(-2f, 0f);
                Get<Transform>(wrap, "rightEdge").position = new Vector3(2f, 0f);
                Get<Transform>(wrap, "topEdge").position = new Vector3(0f, 2f);
                Get<Transform>(wrap, "bottomEdge").position = new Vector3(0f, -2f);
            });
            List<LookDirection> wrapped = new List<LookDirection>();
            // Collects each reported direction, so the assert can require exactly one wrap.
            wrap.wrappedFromDirection += wrapped.Add;

            scene.Player.transform.position = new Vector3(x, y);
            // The position is set before the frame runs, so this single frame has to do the wrap.
            EngineHost.RunFrame();

            Assert.Equal(new Vector2(wrappedX, wrappedY), (Vector2)scene.Player.transform.position);
            Assert.Equal(new List<LookDirection> { from }, wrapped);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The sign's button shows only while the player faces north; facing south hides it.
        /// Clicking it locks the player and shows both lines, then fires postTextEvent once and
        /// returns control.
        /// </summary>
        [Fact]
        public void TextVolumeShowsItsLinesWithMovementLockedThenFiresItsEvent()
        {
            DisplayTextVolume volume = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                volume = PixelWorldScene.MakeVolume<DisplayTextVolume>("Sign", true, LookDirection.North);
                Set(volume, "textLines", new List<string> { "First line.", "Second line." });
            });
            int fired = 0;
            Get<EventTrigger.TriggerEvent>(volume, "postTextEvent").AddListener(x => fired++);
            EngineHost.RunFrame();
            scene.Enter(volume);
            scene.PlayerAnim.SetDirection(LookDirection.South);
            EngineHost.RunFrame();
            Assert.False(Get<CollisionVolumeButton>(volume, "button").gameObject.activeSelf);
            scene.PlayerAnim.SetDirection(LookDirection.North);
            EngineHost.RunFrame();

            PixelWorldScene.Click(Get<CollisionVolumeButton>(volume, "button"));
            Assert.False(scene.Player.enabled);
            scene.RunUntil(() => fired == 1);

            Assert.Equal(new List<string> { "First line.", "Second line." }, scene.Messages);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Walking in plays "Hello." and turns the collider off. After reloading GBC_Test the
        /// collider is still off, coming from the volume's ObjectSaveState.
        /// </summary>
        [Fact]
        public void OneShotDialogueVolumePlaysOnWalkInAndStaysOffOnceSaved()
        {
            TriggerDialogueVolume volume = null;
            System.Action<PixelWorldScene> build = s =>
            {
                volume = PixelWorldScene.MakeVolume<TriggerDialogueVolume>("Trigger", false);
                Set(volume, "textLines", new List<string> { "Hello." });
                volume.gameObject.AddComponent<ObjectSaveState>();
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Test", build);
            EngineHost.RunFrame();

            scene.Enter(volume);
            scene.RunUntil(() => !volume.PlayingMessage);
            Assert.Equal(new List<string> { "Hello." }, scene.Messages);
            Assert.False(volume.GetComponent<Collider2D>().enabled);

            UnityEngine.SceneManagement.SceneManager.LoadScene("GBC_Test");
            EngineHost.RunFrame();
            Assert.False(volume.GetComponent<Collider2D>().enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Choice 0 clicks choice1Button and expects only the yes event; choice 1 clicks
        /// choice2Button and expects only no.
        /// </summary>
        [Theory]
        [InlineData(0, "yes")]
        [InlineData(1, "no")]
        public void TextChoiceFiresTheChosenEvent(int choice, string fired)
        {
            TextChoiceVolume volume = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                volume = PixelWorldScene.MakeVolume<TextChoiceVolume>("Choice");
                Set(volume, "prompt", "Take it?");
            });
            List<string> events = new List<string>();
            Get<EventTrigger.TriggerEvent>(volume, "choice1Event").AddListener(x => events.Add("yes"));
            Get<EventTrigger.TriggerEvent>(volume, "choice2Event").AddListener(x => events.Add("no"));
            EngineHost.RunFrame();

            scene.Use(volume);
            scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf);
            PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, choice == 0 ? "choice1Button" : "choice2Button"));
            scene.RunUntil(() => scene.Player.enabled);

            Assert.Equal(new List<string> { fired }, events);
            AssertNoEngineErrors();
        }
    }
}
