/*
 * Exercises talking figures and scripted events in the pixel overworld, checking the lines shown,
 * portrait emotions, when the player is locked and what stays changed after a reload. Each test
 * builds its objects in the scene-load callback and advances one frame. It then uses the figure or
 * calls its event method and steps engine time until the player is enabled again. Won battles are
 * set up by writing ObjectSaveState values directly, either through MakeBeatenChallenger or by
 * setting State.boolVal before a reload.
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
    /// Talking figures of the pixel world and what they do once the talk, or a battle, is over.
    /// </summary>
    public class NpcTests : EngineTest
    {
        /// <summary>
        /// A challenger whose last battle was won: the battle scene leaves this in the save, and
        /// the overworld plays the defeat reaction on its next load.
        /// </summary>
        private static CardBattleNPC MakeBeatenChallenger(string name, int saveId)
        {
            CardBattleNPC npc = PixelWorldScene.MakeVolume<CardBattleNPC>(name, x =>
            {
                ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                Set(state, "saveId", saveId);
                // initialValue true with initialIntValue 1 is the saved shape this helper uses for
                // a won battle.
                Set(state, "initialValue", true);
                Set(state, "initialIntValue", 1);
            });
            return npc;
        }

        /// <summary>
        /// The figure is used twice. The first use plays the two camera lines while the portrait
        /// goes from neutral to laughter and then fades out. The second plays only the repeat line.
        /// </summary>
        [Fact]
        public void NpcSpeaksItsLinesWithEmotionsThenItsRepeatLines()
        {
            DialogueNPC npc = null;
            DialoguePortrait portrait = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                // The Leshy portrait is registered on the text box with two sprites given names,
                // so the loop below can tell which one is showing.
                portrait = Child<DialoguePortrait>(s.TextBox, "LeshyPortrait");
                Set(portrait, "characterId", DialogueSpeaker.Character.Leshy);
                Set(portrait, "emotionSprites", new List<DialoguePortrait.EmotionSprite>
                {
                    new DialoguePortrait.EmotionSprite { emotion = Emotion.Neutral, sprite = new Sprite { name = "neutral" } },
                    new DialoguePortrait.EmotionSprite { emotion = Emotion.Laughter, sprite = new Sprite { name = "laughter" } },
                });
                Set(s.TextBox, "portraits", new List<DialoguePortrait> { portrait });
                npc = PixelWorldScene.MakeVolume<DialogueNPC>("Leshy", x => Set(x, "speaker", Child<DialogueSpeaker>(x, "Speaker")));
                Set(npc, "dialogueId", "LeshyGBCGiveCamera2");
                Get<DialogueSpeaker>(npc, "speaker").ApplyParams(new DialogueSpeaker.Params { characterId = DialogueSpeaker.Character.Leshy, voiceSoundId = "leshy_voice" });
            });
            EngineHost.RunFrame();
            List<string> emotions = new List<string>();

            scene.Use(npc);
            Assert.False(scene.Player.enabled);
            // Sampled on every step until control returns, each new sprite name is added once. The
            // list keeps the order in which distinct emotions appeared, not how long each one
            // stayed.
            scene.RunUntil(() =>
            {
                string shown = Get<SpriteRenderer>(portrait, "mainRenderer").sprite?.name;
                if (shown != null && !emotions.Contains(shown))
                {
                    emotions.Add(shown);
                }
                return scene.Player.enabled;
            });
            Assert.Equal(new List<string> { "Take this camera.", "Use it well." }, scene.Messages);
            Assert.Equal(new List<string> { "neutral", "laughter" }, emotions);
            Assert.Equal("fade_out", Get<Animator>(portrait, "fadeAnim").CurrentStateName);

            // Clearing the messages and passing a frame before the second use leaves only the
            // repeat line to collect.
            scene.Messages.Clear();
            EngineHost.RunFrame();
            scene.Use(npc);
            scene.RunUntil(() => scene.Player.enabled);
            Assert.Equal(new List<string> { "You already have the camera." }, scene.Messages);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Talking to Leshy sets natureTemple.hasCamera and keeps the boss hidden. Once the
        /// follower's saved flag is true, a reload shows the boss and hides Leshy.
        /// </summary>
        [Fact]
        public void LeshyGivesTheCameraOnceAndMakesWayForTheBossWhenHisFollowersAreBeaten()
        {
            LeshyDialogueNPC leshy = null;
            CardBattleNPC follower = null, boss = null;
            System.Action<PixelWorldScene> build = s =>
            {
                boss = PixelWorldScene.MakeVolume<CardBattleNPC>("Boss", x => x.gameObject.AddComponent<ObjectSaveState>());
                boss.gameObject.SetActive(false);
                follower = PixelWorldScene.MakeVolume<CardBattleNPC>("Follower", x =>
                {
                    ObjectSaveState state = x.gameObject.AddComponent<ObjectSaveState>();
                    // saveId 1 identifies the follower state that is flipped later to mark it
                    // beaten.
                    Set(state, "saveId", 1);
                });
                leshy = PixelWorldScene.MakeVolume<LeshyDialogueNPC>("Leshy", x =>
                {
                    Set(x, "bossVolume", boss);
                    Set(x, "npcVolumes", new List<CardBattleNPC> { follower });
                });
                Get<GameObject>(leshy, "cameraAnim").SetActive(false);
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Woods", build);
            EngineHost.RunFrame();

            scene.Use(leshy);
            scene.RunUntil(() => scene.Player.enabled);
            Assert.True(SaveData.Data.natureTemple.hasCamera);
            Assert.Equal(new List<string> { "Take this camera.", "Use it well." }, scene.Messages);
            Assert.False(boss.gameObject.activeSelf);

            // The follower's saved flag is set in place, and two frames after the reload the boss
            // and Leshy are checked.
            follower.GetComponent<ObjectSaveState>().State.boolVal = true;
            SceneManager.LoadScene("GBC_Woods");
            EngineHost.RunFrames(2);
            Assert.True(boss.gameObject.activeSelf);
            Assert.False(leshy.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// After OnLeshyBattleComplete the player can still move a second later. Tapping S starts
        /// the event, and 2.5 seconds after that the player is locked and P03 is shown between y
        /// 0.5 and 1. Five seconds later the back P03 is hidden and the front one shown. After five
        /// more, the front rests at y 0.5 and control is back.
        /// </summary>
        [Fact]
        public void CabinEventWaitsForTheFirstStepThenRaisesAndSinksP03()
        {
            CabinP03Event cabin = null;
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                cabin = Wire(new GameObject("CabinP03").AddComponent<CabinP03Event>());
                // p03Parent starts hidden at y 1, so the range check below catches it partway
                // down.
                Get<Transform>(cabin, "p03Parent").position = new Vector3(1f, 1f);
                Get<Transform>(cabin, "p03Parent").gameObject.SetActive(false);
                Get<Transform>(cabin, "p03ParentFront").gameObject.SetActive(false);
            });
            EngineHost.RunFrame();
            Transform p03 = Get<Transform>(cabin, "p03Parent");

            cabin.OnLeshyBattleComplete();
            EngineHost.RunSeconds(1f);
            Assert.True(scene.Player.enabled);
            Input.TapKey(KeyCode.S);
            EngineHost.RunSeconds(2.5f);
            Assert.False(scene.Player.enabled);
            Assert.True(p03.gameObject.activeSelf);
            Assert.InRange(p03.position.y, 0.5f, 1f);
            EngineHost.RunSeconds(5f);
            Assert.False(p03.gameObject.activeSelf);
            Assert.True(Get<Transform>(cabin, "p03ParentFront").gameObject.activeSelf);
            EngineHost.RunSeconds(5f);

            Assert.Equal(0.5f, Get<Transform>(cabin, "p03ParentFront").position.y, 3);
            Assert.True(scene.Player.enabled);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Talking to P03 opens the factory door, shows its open object and fades the darkness in.
        /// After the guard's flag is set, saved to file and read back, a reload keeps the door
        /// open, shows the battle volume and hides P03.
        /// </summary>
        [Fact]
        public void P03OpensTheFactoryDoorAndStepsAsideOnceTheFactoryIsBeaten()
        {
            P03DialogueNPC p03 = null;
            Door door = null;
            ObjectSaveState guard = null;
            GameObject battleVolume = null;
            System.Action<PixelWorldScene> build = s =>
            {
                door = Wire(new GameObject("FactoryDoor").AddComponent<Door>());
                door.gameObject.AddComponent<ObjectSaveState>();
                guard = new GameObject("Guard").AddComponent<ObjectSaveState>();
                // saveId 3 is the guard listed in npcSaveStates below.
                Set(guard, "saveId", 3);
                battleVolume = new GameObject("P03Battle");
                battleVolume.SetActive(false);
                p03 = PixelWorldScene.MakeVolume<P03DialogueNPC>("P03", x =>
                {
                    Set(x, "factoryDoor", door);
                    Set(x, "npcVolume", battleVolume);
                    Set(x, "npcSaveStates", new List<ObjectSaveState> { guard });
                });
            };
            PixelWorldScene scene = PixelWorldScene.Load("GBC_Factory", build);
            EngineHost.RunFrame();
            Assert.False(door.Open);

            scene.Use(p03);
            scene.RunUntil(() => scene.Player.enabled);
            Assert.True(door.Open);
            Assert.True(Get<GameObject>(door, "openObject").activeSelf);
            Assert.Equal("fade_in", Get<Animator>(door, "darknessAnim").CurrentStateName);

            guard.State.boolVal = true;
            // The save is written and read back, so the reload sees the guard flag through the
            // save file.
            SaveManager.SaveToFile();
            SaveManager.LoadFromFile();
            SceneManager.LoadScene("GBC_Factory");
            EngineHost.RunFrames(2);
            Assert.True(door.Open);
            Assert.True(battleVolume.activeSelf);
            Assert.False(p03.gameObject.activeSelf);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// OnTransportToPlane locks the player and disables the wizard's collider. After 1.35
        /// seconds the sprite has reached the end marker at y 1 and the wizard is running its
        /// battle sequence, which ends by loading the battle scene.
        /// </summary>
        [Fact]
        public void BlueWizardFliesInAndStartsHisBattle()
        {
            BlueWizardIntroEvent intro = null;
            CardBattleNPC wizard = null;
            // Registered before the world scene loads, so the final wait can see
            // PixelBattleScene.SCENE become active.
            PixelBattleScene battle = PixelBattleScene.Register();
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                wizard = PixelWorldScene.MakeVolume<CardBattleNPC>("BlueWizard", x => x.gameObject.AddComponent<ObjectSaveState>());
                intro = new GameObject("Intro").AddComponent<BlueWizardIntroEvent>();
                Set(intro, "npcBattle", wizard);
                Wire(intro);
                // The end marker is placed after Wire, which sets the y 1 target checked below.
                Get<Transform>(intro, "wizardEndMarker").position = new Vector3(0f, 1f);
            });
            EngineHost.RunFrame();

            intro.OnTransportToPlane();
            Assert.False(scene.Player.enabled);
            Assert.False(wizard.GetComponent<Collider2D>().enabled);
            EngineHost.RunSeconds(1.35f);
            Assert.Equal(1f, Get<Transform>(intro, "wizardSprite").position.y, 3);
            Assert.True(wizard.RunningSequence);
            scene.RunUntil(() => SceneManager.GetActiveScene().name == PixelBattleScene.SCENE);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The challenger is already beaten when the scene loads, so the ghoul acts with no input.
        /// Two lines are shown, epitaph piece 7 is marked found, the defeated look replaces the
        /// default one and the blocking collider turns off.
        /// </summary>
        [Fact]
        public void BeatenGhoulHandsOverItsPieceAndFades()
        {
            GhoulNPC ghoul = null;
            // Index 7 is the epitaphPieces slot checked at the end, and descriptionLine1 becomes
            // the quoted second message.
            EpitaphPieceData data = ScriptableObject.CreateInstance<EpitaphPieceData>();
            data.index = 7;
            data.descriptionLine1 = "Rest";
            PixelWorldScene scene = PixelWorldScene.Load(extras: s =>
            {
                CardBattleNPC npc = MakeBeatenChallenger("Ghoul", 4);
                ghoul = new GameObject("GhoulNPC").AddComponent<GhoulNPC>();
                GainEpitaphPiece piece = ghoul.gameObject.AddComponent<GainEpitaphPiece>();
                Set(piece, "piece", data);
                Set(ghoul, "gainPiece", piece);
                Set(ghoul, "npcVolume", npc);
                Set(ghoul, "postPuzzleDialogueVolume", PixelWorldScene.MakeVolume<DialogueNPC>("AfterPuzzle"));
                Wire(ghoul);
                // onDefeated is hooked to the ghoul by hand, so the challenger's defeat reaches
                // GhoulNPC.OnDefeated.
                Get<UnityEngine.Events.UnityEvent>(npc, "onDefeated").AddListener(ghoul.OnDefeated);
            });
            // There is no Use call: the test waits for two messages and for the player to be
            // enabled.
            scene.RunUntil(() => scene.Messages.Count == 2 && scene.Player.enabled);

            Assert.True(SaveData.Data.undeadTemple.epitaphPieces[7].found);
            Assert.Equal(new List<string> { "You found a piece of an epitaph...", "It reads: \"Rest\"" }, scene.Messages);
            Assert.True(Get<GameObject>(ghoul, "defeatedAppearance").activeSelf);
            Assert.False(Get<GameObject>(ghoul, "defaultAppearance").activeSelf);
            Assert.False(Get<BoxCollider2D>(ghoul, "blockingCollider").enabled);
            AssertNoEngineErrors();
        }
    }
}
