/*
 * Checks that a tech temple elevator stays shut until its conduit panel is marked solved, then
 * opens, and that reloading the room restores the open state without replaying the door animation.
 * Temple builds the room inside the scene-load callback and appends to lists the test owns, so the
 * test can reach the panel and elevator after each load.
 */
using System.Collections.Generic;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    public class PoweredElevatorTests : EngineTest
    {
        /// <summary>
        /// A tech temple room with a conduit panel and the elevator it powers; the elevator's hole
        /// is closed off (inactive) until the elevator opens.
        /// </summary>
        private static void Temple(PixelWorldScene s, List<TempleConduitPanelVolume> panel, List<PoweredElevator> elevator)
        {
            panel.Add(PixelWorldScene.MakeVolume<TempleConduitPanelVolume>("Panel", x =>
            {
                ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                Set(state, "initialIntValue", -1);
                Set(x, "saveState", state);
            }));
            HoleVolume hole = PixelWorldScene.MakeVolume<HoleVolume>("ElevatorHole", false);
            // The hole starts inactive, which is the closed state the first assertions check;
            // after solving, the test expects the elevator to have activated it.
            hole.gameObject.SetActive(false);
            elevator.Add(new GameObject("Elevator").AddComponent<PoweredElevator>());
            Set(elevator[0], "conduitPanels", panel);
            Set(elevator[0], "hole", hole);
            // Wire fills the elevator's remaining empty serialized references, such as the door
            // animator and frame renderer the test reads back later.
            Wire(elevator[0]);
        }

        [Fact]
        public void SolvingItsPanelOpensTheElevatorAndOnReturnItIsAlreadyOpen()
        {
            List<TempleConduitPanelVolume> panel = new List<TempleConduitPanelVolume>();
            List<PoweredElevator> elevator = new List<PoweredElevator>();
            PixelWorldScene.Load("GBC_Temple_Tech", s => Temple(s, panel, elevator));
            // Three frames let the scene's start-up run before the closed-state assertions.
            EngineHost.RunFrames(3);
            HoleVolume hole = Get<HoleVolume>(elevator[0], "hole");
            Animator doors = Get<Animator>(elevator[0], "doorsAnim");
            Assert.False(hole.gameObject.activeSelf);
            // No animator state has been played yet, so the doors have not been opened.
            Assert.Null(doors.CurrentStateName);

            // The conduit panel UI marks the panel solved once its puzzle is solved.
            panel[0].SetSolved();
            EngineHost.RunFrame();
            Assert.True(hole.gameObject.activeSelf);
            Assert.Equal("open", doors.CurrentStateName);
            // A normalized time of 0 shows the open animation has just started rather than being
            // skipped to its end.
            Assert.Equal(0f, doors.GetCurrentAnimatorStateInfo(0).normalizedTime);
            Assert.Same(Get<Sprite>(elevator[0], "frameOnSprite"), Get<SpriteRenderer>(elevator[0], "frameRenderer").sprite);

            // Reloading rebuilds every object, so both lists are cleared to keep index 0 pointing
            // at the new panel and elevator, whose state can only come from what the first load
            // saved.
            panel.Clear();
            elevator.Clear();
            PixelWorldScene.Load("GBC_Temple_Tech", s => Temple(s, panel, elevator));
            EngineHost.RunFrame();
            Assert.True(Get<HoleVolume>(elevator[0], "hole").gameObject.activeSelf);
            // Normalized time 1 means the doors are placed straight in their finished open pose
            // instead of animating.
            Assert.Equal(1f, Get<Animator>(elevator[0], "doorsAnim").GetCurrentAnimatorStateInfo(0).normalizedTime);
            // The test expects the elevator component to be disabled when it is already open on
            // load.
            Assert.False(elevator[0].enabled);
            AssertNoEngineErrors();
        }
    }
}
