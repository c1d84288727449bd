/*
 * Builds a small vision scene on a boss table, with a VisionSceneSequencer, a painting camera and
 * two camera configs. It checks that the camera takes the config of the first story event that is
 * not yet completed, drifts over time, and that the Part1_Cabin scene loads afterwards.
 */
using System.Collections.Generic;
using DiskCardGame;
using Tests.Bosses;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Run
{
    public class VisionSceneTests : EngineTest
    {
        [Fact]
        public void ThePaintingCameraZoomsOnTheFirstUnreachedStoryPointThenTheCabinLoads()
        {
            // TutorialRunCompleted is done, so the first config is passed over and the one active
            // before LeshyDefeated is used.
            StoryEventsData.SetEventCompleted(StoryEvent.TutorialRunCompleted);
            Camera painting = null;
            BossTable.Build(t =>
            {
                TableScene.EnsureScreenColor();
                GameObject obj = new GameObject("VisionScene");
                Transform marker = new GameObject("Marker").transform;
                marker.position = new Vector3(5f, 0f, 0f);
                painting = new GameObject("PaintingCamera").AddComponent<Camera>();
                VisionSceneSequencer vision = obj.AddComponent<VisionSceneSequencer>();
                Set(vision, "magnificusAnim", obj.AddComponent<Animator>());
                Set(vision, "paintingCamera", painting);
                Set(vision, "cameraConfigs", new List<VisionSceneSequencer.PaintingCameraConfig>
                {
                    new VisionSceneSequencer.PaintingCameraConfig { activeBeforeEvent = StoryEvent.TutorialRunCompleted, positionMarker = marker, zoomDistance = 9f },
                    new VisionSceneSequencer.PaintingCameraConfig { activeBeforeEvent = StoryEvent.LeshyDefeated, positionMarker = marker, positionMarkerOffset = Vector3.up, zoomDistance = 2f }
                });
            });
            EngineHost.RunFrame();
            // The chosen marker at (5, 0, 0) plus its Vector3.up offset gives (5, 1, 0).
            Assert.Equal(new Vector3(5f, 1f, 0f), painting.transform.position);

            // The camera drifts 2 units along its forward axis over 20 s (the cabin loads before the end).
            EngineHost.RunSeconds(10f);
            // A new camera faces +z, so the drift shows on z; after 10 of the 20 seconds it should
            // be about 1 unit along.
            Assert.InRange(painting.transform.position.z, 1f, 2f);

            EngineHost.RunSeconds(10.5f);
            // After 20.5 seconds in all, the cabin scene is active.
            Assert.Equal("Part1_Cabin", SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }
    }
}
