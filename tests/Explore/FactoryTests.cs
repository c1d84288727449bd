/*
 * Checks two parts of the factory world loaded by LoadPart3Scene. First, the overhead lights take
 * a world's colour, and a doorframe opens once its story event completes. Second, a platformer
 * controller caps its velocities and locks the view for as long as it is enabled. Both tests fill
 * private fields with Set before wiring and read them back with Get.
 */
using DiskCardGame;
using Tests.Holo;
using UnityEngine;
using Xunit;

namespace Tests.Explore
{
    public class FactoryTests : HoloTest
    {
        [Fact]
        public void TheOverheadLightsTakeTheColourOfTheWorldAndADoorframeOpensWithItsEvent()
        {
            FactoryDoorframe frame = null;
            LoadPart3Scene(() =>
            {
                // Gray stands apart from any other light colour, so the later assertion shows the
                // undead colour was applied.
                Set(Object.FindObjectOfType<FactoryManager>(), "undeadOverheadColor", Color.gray);
                frame = new GameObject("Doorframe").AddComponent<FactoryDoorframe>();
                Set(Tests.Pixel.SceneWiring.Wire(frame), "openDoorStoryEvent", StoryEvent.FactoryShopRoomUnlocked);
            });
            // With the player placed in UndeadSouth, a DownArrow tap and two frames should leave
            // the first overhead light gray.
            Part3SaveData.Data.playerPos.worldId = "UndeadSouth";
            ProgressionData.SetMechanicLearned(MechanicsConcept.FirstPersonNavigation);
            Input.TapKey(KeyCode.DownArrow);
            EngineHost.RunFrames(2);
            Assert.Equal(Color.gray, Get<System.Collections.Generic.List<Light>>(FactoryManager.Instance, "overheadLights")[0].color);

            Assert.True(Get<GameObject>(frame, "door").activeSelf);
            // Completing the doorframe's own event takes one frame to hide the door, light the
            // open lamp and turn off the closed lamp.
            StoryEventsData.SetEventCompleted(StoryEvent.FactoryShopRoomUnlocked);
            EngineHost.RunFrame();
            Assert.True(!Get<GameObject>(frame, "door").activeSelf && Get<Light>(frame, "doorOpenLight").gameObject.activeSelf && !Get<Light>(frame, "doorClosedLight").gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ThePlatformerWalksAndJumpsWithinItsSpeedsAndHoldsTheViewWhileOn()
        {
            LoadPart3Scene();
            PlatformerPlayerController player = Make<PlatformerPlayerController>("Platformer", p =>
            {
                Set(p, "rigidBody", p.gameObject.AddComponent<Rigidbody>());
                Set(p, "jumpHeight", 20f);
                Set(p, "maxRiseVelocity", 5f);
                Set(p, "moveSpeed", 1f);
                Set(p, "maxMoveVelocity", 2f);
            });
            // Holding D while tapping Space gives one sideways push and one jump across the five
            // frames.
            Input.SetKey(KeyCode.D, true);
            Input.TapKey(KeyCode.Space);
            EngineHost.RunFrames(5);
            // Capped at 2 (and the jump at 5) in fixed update, then pushed by this frame's input.
            Assert.Equal(new Vector3(3f, 5f, 0f), player.GetComponent<Rigidbody>().velocity);
            // The flow's DisableTransitionToFirstPerson value is read through its backing field.
            // It stays true, and views stay locked, while the controller is enabled.
            Assert.True(Get<bool>(Flow, "<DisableTransitionToFirstPerson>k__BackingField"));
            Assert.Equal(ViewLockState.Locked, Views.Controller.LockState);

            // Disabling the controller reverses both at once, without running a frame.
            player.enabled = false;
            Assert.False(Get<bool>(Flow, "<DisableTransitionToFirstPerson>k__BackingField"));
            Assert.Equal(ViewLockState.Unlocked, Views.Controller.LockState);
            AssertNoEngineErrors();
        }
    }
}
