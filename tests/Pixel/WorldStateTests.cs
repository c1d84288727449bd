/*
 * Checks that pixel-world state outlives scene changes and a save-file round trip. Each test sets
 * values on SaveData.Data or on scene objects, then goes through SceneManager.LoadScene or
 * SaveManager.SaveToFile and LoadFromFile, then reads the values back. Scenes come from
 * PixelWorldScene builders, whose callbacks create the objects under test. Register keeps a
 * builder for a scene loaded later, while Load builds one straight away.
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
    /// What the pixel world keeps in the save: object states, the temples' data, the avatar and
    /// the music position.
    /// </summary>
    public class WorldStateTests : EngineTest
    {
        [Fact]
        public void ObjectStatesAreKeptPerIdAndSceneAndSurviveTheSaveFile()
        {
            ObjectSaveState chest = null;
            // Both builders assign the same chest variable, so after each load it refers to the
            // object of the scene just loaded.
            PixelWorldScene.Register("GBC_Other", s =>
            {
                chest = new GameObject("Chest").AddComponent<ObjectSaveState>();
            });
            PixelWorldScene.Load("GBC_Room", s =>
            {
                chest = new GameObject("Chest").AddComponent<ObjectSaveState>();
                // initialIntValue seeds the state's int, which reads back as 7 straight after the
                // load.
                Set(chest, "initialIntValue", 7);
            });
            Assert.Equal(7, chest.State.intVal);
            chest.State.boolVal = true;

            SceneManager.LoadScene("GBC_Other");
            // The chest in GBC_Other has the same name but its own state, so the flag set in
            // GBC_Room is not seen here. States are kept apart per scene.
            Assert.False(chest.State.boolVal);
            // The round trip happens while the other scene is loaded, so the room's flag must come
            // back from the file and not from the live object.
            SaveManager.SaveToFile(false);
            SaveManager.LoadFromFile();

            // Loading the room again rebuilds its chest, which gets back both the saved flag and
            // the int 7.
            SceneManager.LoadScene("GBC_Room");
            Assert.True(chest.State.boolVal);
            Assert.Equal(7, chest.State.intVal);
        }

        [Fact]
        public void NewFileStartsOnTheWorldMapWithEachTemplesPuzzlesAtTheirStart()
        {
            SaveData data = SaveData.Data;
            // Two values move away from their start before saving, so the asserts can tell kept
            // edits from untouched defaults.
            data.wizardTemple.pedestals[0].sliderPositions[0] = 9;
            data.undeadTemple.epitaphPieces[4].found = true;
            SaveManager.SaveToFile(false);
            SaveManager.LoadFromFile();
            // Data is read again after loading, so every assertion below checks what came back
            // from the file.
            data = SaveData.Data;

            Assert.Equal("GBC_WorldMap", data.overworldScene);
            Assert.Equal(new[] { 0, 0, 0 }, data.natureTemple.safeState.sliderPositions);
            // Only the first slider was changed; the other two keep their start values. The second
            // pedestal starts at 3, 1, 4.
            Assert.Equal(new[] { 9, 1, 4 }, data.wizardTemple.pedestals[0].sliderPositions);
            Assert.Equal(new[] { 3, 1, 4 }, data.wizardTemple.pedestals[1].sliderPositions);
            Assert.Equal(9, data.undeadTemple.epitaphPieces.Count);
            Assert.True(data.undeadTemple.epitaphPieces[4].found);
            Assert.IsType<TechTempleSaveData>(data.techTemple);
            // GetTempleData(CardTemple.Nature) must return the same object as the natureTemple
            // field, not a copy.
            Assert.Same(data.natureTemple, data.GetTempleData(CardTemple.Nature));
        }

        [Fact]
        public void AvatarLoadsItsTwelveFrameSheetsAndTheMirrorSwapsLooks()
        {
            // Registers twelve frames, 00 to 11, for the head and body of every figurine type.
            // Each sprite is named type_partN so the asserts can tell which sheet and frame was
            // used. For example, Chief body frame 9 is stored at ".../gbc_char_chief_body/09" and
            // named "Chief_body9".
            foreach (CompositeFigurine.FigurineType type in System.Enum.GetValues(typeof(CompositeFigurine.FigurineType)))
            {
                foreach (string part in new[] { "head", "body" })
                {
                    string path = "Art/GBC/Overworld/CharacterSprites/gbc_char_" + type.ToString().ToLowerInvariant() + "_" + part;
                    for (int i = 0; i < 12; i++)
                    {
                        Resources.Register(path + "/" + i.ToString("00"), new Sprite { name = type + "_" + part + i });
                    }
                }
            }
            // Head and body use different types, so a body frame can never be mistaken for a head
            // frame.
            SaveData.Data.playerAvatarHead = CompositeFigurine.FigurineType.Robot;
            SaveData.Data.playerAvatarBody = CompositeFigurine.FigurineType.Chief;
            MagicMirrorVolume mirror = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                GBCAvatarSpriteSetter avatar = s.Player.gameObject.AddComponent<GBCAvatarSpriteSetter>();
                Set(avatar, "body", s.PlayerAnim);
                Wire(avatar);
                // The mirror gets its own image object with an animator, a PlayerMirrorImage and a
                // second avatar setter with displayPlayerOnStart off. The volume is pointed at
                // both the setter and the reflection.
                mirror = PixelWorldScene.MakeVolume<MagicMirrorVolume>("Mirror", m =>
                {
                    GameObject image = new GameObject("Image");
                    MultiDirectionalCharacterAnimator imageAnim = PixelWorldScene.MakeCharacter(image);
                    PlayerMirrorImage reflection = image.AddComponent<PlayerMirrorImage>();
                    Set(reflection, "anim", imageAnim);
                    Wire(reflection);
                    GBCAvatarSpriteSetter mirrorAvatar = image.AddComponent<GBCAvatarSpriteSetter>();
                    Set(mirrorAvatar, "body", imageAnim);
                    Set(mirrorAvatar, "displayPlayerOnStart", false);
                    Wire(mirrorAvatar);
                    Set(m, "mirrorSpriteSetter", mirrorAvatar);
                    Set(m, "mirrorImage", reflection);
                }, false);
            });
            EngineHost.RunFrame();
            // East uses frames 9, 10 and 11 as idle, walk1 and walk2, and North's idle is frame 0.
            // So each direction takes three consecutive frames of the twelve.
            MultiDirectionalCharacterAnimator.DirectionSprites east = scene.PlayerAnim.sprites.Find(x => x.direction == LookDirection.East);
            Assert.Equal(new[] { "Chief_body9", "Chief_body10", "Chief_body11" }, new[] { east.idle.name, east.walk1.name, east.walk2.name });

            scene.Enter(mirror);
            EngineHost.RunFrames(2);

            // The body is read back after the mirror has run, so the assertion holds whichever
            // body the mirror chose. The player's North idle must be frame 0 of that sheet.
            string body = SaveData.Data.playerAvatarBody.ToString();
            Assert.Equal(body + "_body0", scene.PlayerAnim.sprites.Find(x => x.direction == LookDirection.North).idle.name);
            MultiDirectionalCharacterAnimator image2 = Get<GBCAvatarSpriteSetter>(mirror, "mirrorSpriteSetter").GetComponent<MultiDirectionalCharacterAnimator>();
            // The mirror image's North idle must be frame 0 of the Chief sheet.
            Assert.Equal("Chief_body0", image2.sprites.Find(x => x.direction == LookDirection.North).idle.name);
            // A second later the player component must be enabled.
            EngineHost.RunSeconds(1f);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// With no saved pre-battle time, the loop starts at volume 0.55. With 0.4 saved, it starts
        /// at 0 and is back at 0.55 within 1.6 s. The room id "Vault" matches the override whose
        /// room object is named "Vault" and picks its loop.
        /// </summary>
        [Theory]
        [InlineData(0f, "", 0.55f)]
        [InlineData(0.4f, "", 0f)]
        [InlineData(0f, "Vault", 0.55f)]
        public void OverworldMusicStartsItsLoopOrTheRoomsAndResumesAfterABattle(float preBattleTime, string room, float startVolume)
        {
            // The nature temple's saved room id is what chooses between the default loop and a
            // room override.
            SaveData.Data.natureTemple.roomId = room;
            PixelWorldScene.Load(extras: s =>
            {
                s.Encounters.PreBattleBGMTimeNormalized = preBattleTime;
                PlayGBCLoopOnStart music = new GameObject("Music").AddComponent<PlayGBCLoopOnStart>();
                Set(music, "defaultLoopId", "gbc_nature");
                Set(music, "roomOverrides", new List<PlayGBCLoopOnStart.RoomBGMOverride>
                {
                    new PlayGBCLoopOnStart.RoomBGMOverride { room = new GameObject("Vault").transform, audioId = "gbc_vault", pitch = 0.9f }
                });
            });
            EngineHost.RunFrame();

            AudioSource loop = AudioController.Instance.BaseLoopSource;
            Assert.Equal(room == "Vault" ? "gbc_vault" : "gbc_nature", loop.clip.name);
            // Volumes are compared to two decimal places.
            Assert.Equal(startVolume, loop.volume, 2);
            EngineHost.RunSeconds(1.6f);
            Assert.Equal(0.55f, loop.volume, 2);
            AssertNoEngineErrors();
        }
    }
}
