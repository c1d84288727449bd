/*
 * Each test sets the story events or temple fields it needs, then loads a scene whose build
 * callback adds one nature-temple puzzle and the pieces it points to. It acts on the puzzle
 * through use, prompt choices or a trigger, and checks sprites, animator states, colliders and
 * saved flags. Every test then calls SaveManager.LoadFromFile and reloads the same scene to check
 * what the puzzle shows on a fresh start.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The nature temple's small puzzles: the dog's bowl, the shark's rod and the rabbit trap.
    /// </summary>
    public class NatureTempleTests : EngineTest
    {
        [Fact]
        public void FoundMeatFillsTheBowlAndThePhotoSpotFollowsASecondLater()
        {
            // Marks the dog food as found before loading. After one frame the meat reminder
            // volume, hidden during the build, is active again.
            StoryEventsData.SetEventCompleted(StoryEvent.GBCDogFoodFound);
            DogFoodBowlVolume bowl = null;
            System.Action<PixelWorldScene> build = s =>
            {
                TakePhotoInteractable photo = PixelWorldScene.MakeVolume<TakePhotoInteractable>("DogPhoto");
                Set(photo, "photoEvent", StoryEvent.GBCAnglerPhoto);
                photo.gameObject.SetActive(false);
                bowl = PixelWorldScene.MakeVolume<DogFoodBowlVolume>("Bowl", x => Set(x, "photoInteractable", photo));
                Get<Animator>(bowl, "dogAnim").gameObject.SetActive(false);
                Get<GameObject>(bowl, "meatReminderDialogueVolume").SetActive(false);
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Kennel", build);
            EngineHost.RunFrame();
            Assert.True(Get<GameObject>(bowl, "meatReminderDialogueVolume").activeSelf);

            // Using the bowl fills it and shows the dog at once. The photo spot appears between
            // 0.9 and 1.1 seconds later, and the bowl's collider is off.
            scene.Use(bowl);
            Assert.Equal(Get<Sprite>(bowl, "fullBowl"), Get<SpriteRenderer>(bowl, "bowlRenderer").sprite);
            Assert.True(Get<Animator>(bowl, "dogAnim").gameObject.activeSelf);
            TakePhotoInteractable spot = Get<TakePhotoInteractable>(bowl, "photoInteractable");
            EngineHost.RunSeconds(0.9f);
            Assert.False(spot.gameObject.activeSelf);
            EngineHost.RunSeconds(0.2f);
            Assert.True(spot.gameObject.activeSelf);
            Assert.False(bowl.GetComponent<Collider2D>().enabled);

            // After the reload the dog is in its dog_eat state and the reminder volume stays
            // inactive.
            SaveManager.LoadFromFile();
            SceneManager.LoadScene("GBC_Kennel");
            EngineHost.RunFrame();
            Assert.Equal("dog_eat", Get<Animator>(bowl, "dogAnim").CurrentStateName);
            Assert.False(Get<GameObject>(bowl, "meatReminderDialogueVolume").activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Without the bait photo only the no-bait line shows and no prompt is answered. With it,
        /// the prompt's first choice hooks the shark and the second does not.
        /// </summary>
        [Theory]
        [InlineData(false, 0, "A hook on a line. But you have no bait.", false)]
        [InlineData(true, 1, "Place the photo of bait on the line?", false)]
        [InlineData(true, 0, "Place the photo of bait on the line?", true)]
        public void SharkBitesOnlyOnThePlacedBaitPhoto(bool baitPhoto, int choice, string message, bool hooked)
        {
            if (baitPhoto)
            {
                StoryEventsData.SetEventCompleted(StoryEvent.GBCBaitPhoto);
            }
            SharkRodVolume rod = null;
            System.Action<PixelWorldScene> build = s => rod = PixelWorldScene.MakeVolume<SharkRodVolume>("Rod");
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Pond", build);
            EngineHost.RunFrame();

            scene.Use(rod);
            // The wait ends on whichever comes first, the prompt showing or the player regaining
            // control.
            scene.RunUntil(() => Get<GameObject>(scene.TextBox, "promptParent").activeSelf || scene.Player.enabled);
            PixelText shown = Get<PixelText>(Get<PixelSequentialText>(scene.TextBox, "text"), "pixelText");
            // Reads the first recorded message if there is one, otherwise the text box's current
            // text passed through TextBoxReader.Plain.
            string read = scene.Messages.Count > 0 ? scene.Messages[0] : TextBoxReader.Plain(shown.Text);
            Assert.Equal(message, read);
            if (baitPhoto)
            {
                PixelWorldScene.Click(Get<GenericUIButton>(scene.TextBox, choice == 0 ? "choice1Button" : "choice2Button"));
                scene.RunUntil(() => scene.Player.enabled);
            }

            Assert.Equal(hooked, SaveData.Data.natureTemple.hookedShark);
            // A hooked shark sets hookedShark and the breach trigger. After the reload, the rod's
            // collider is off exactly when the shark was hooked.
            Assert.Equal(hooked, Get<Animator>(rod, "sharkAnim").IsTriggerSet("breach"));
            SaveManager.LoadFromFile();
            SceneManager.LoadScene("GBC_Pond");
            EngineHost.RunFrame();
            Assert.Equal(!hooked, rod.GetComponent<Collider2D>().enabled);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RabbitHopsBetweenTheHolesNearThePlayersRouteAndTheTrapKeepsItWhereItShut()
        {
            // Sets the saved room to Meadow, the name of the rabbit's room object.
            SaveData.Data.natureTemple.roomId = "Meadow";
            MeadowRabbit rabbit = null;
            TriggerTrap trap = null;
            System.Action<PixelWorldScene> build = s =>
            {
                rabbit = new GameObject("Rabbit").AddComponent<MeadowRabbit>();
                rabbit.gameObject.AddComponent<BoxCollider2D>();
                Set(rabbit, "meadowRoom", new GameObject("Meadow").transform);
                List<Transform> route = new List<Transform>();
                // Four route markers along y = 5, at x 0, 2, 4 and 6.
                for (int i = 0; i < 4; i++)
                {
                    route.Add(new GameObject("Route" + i).transform);
                    route[i].position = new Vector3(i * 2f, 5f);
                }
                Set(rabbit, "routeMarkers", route);
                foreach (string hole in new[] { "holeTopLeft", "holeTopRight", "holeBottomLeft", "holeBottomRight" })
                {
                    Set(rabbit, hole, new GameObject(hole).transform);
                }
                Wire(rabbit);
                // Only the bottom-right hole is moved, to (1, 0). The other holes keep the origin
                // position they were created at.
                Get<Transform>(rabbit, "holeBottomRight").position = new Vector3(1f, 0f);
                trap = new GameObject("Trap").AddComponent<TriggerTrap>();
                Rigidbody2D body = trap.gameObject.AddComponent<Rigidbody2D>();
                Set(trap, "trapRigidbody", body);
                Set(trap, "rabbit", rabbit.gameObject);
                Set(trap, "rabbitCollider", rabbit.GetComponent<Collider2D>());
                Wire(trap);
                Get<GameObject>(trap, "photoVolume").SetActive(false);
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Meadow", build);
            // With the player at (-1, 5), next to the route's start, two frames put the rabbit at
            // the bottom-right hole with x scale -1. After 1.3 seconds it is between x 0.15 and
            // 0.85.
            scene.Player.transform.position = new Vector3(-1f, 5f);
            EngineHost.RunFrames(2);

            Assert.Equal(new Vector2(1f, 0f), (Vector2)rabbit.transform.position);
            Assert.Equal(-1f, rabbit.transform.localScale.x);
            EngineHost.RunSeconds(1.3f);
            Assert.InRange(rabbit.transform.position.x, 0.15f, 0.85f);

            // Moves the trap to (0.5, 0) and fires its trigger with the rabbit's collider. The
            // rabbit is deactivated and the photo volume appears.
            trap.transform.position = new Vector3(0.5f, 0f);
            PixelWorldScene.SendTrigger(trap, "OnTriggerEnter2D", rabbit.GetComponent<Collider2D>());
            Assert.False(rabbit.gameObject.activeSelf);
            Assert.True(Get<GameObject>(trap, "photoVolume").activeSelf);

            // After the reload the trap is again at (0.5, 0) in its shut state, and the rabbit
            // stays inactive.
            SaveManager.LoadFromFile();
            SceneManager.LoadScene("GBC_Meadow");
            EngineHost.RunFrame();
            Assert.Equal(new Vector2(0.5f, 0f), (Vector2)trap.transform.position);
            Assert.Equal("shut", Get<Animator>(trap, "anim").CurrentStateName);
            Assert.False(rabbit.gameObject.activeSelf);
            AssertNoEngineErrors();
        }
    }
}
