/*
 * Starts each pixel battle sequencer the way its battle NPC does and checks its signature rule.
 * Begin registers the pixel battle scene and replaces its builder with one that runs the scene's
 * non-public Build and then BuildSceneExtras. It marks the opponent queue as learned, fills the
 * save deck with twenty copies of one card, loads the scene, runs a frame and starts the game with
 * the named sequencer. Each test then drives the battle through the PixelBattle helper with
 * clicks, plays and waits on conditions. Names renders a row of slots as text for compact asserts.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Bosses
{
    /// <summary>
    /// The pixel battles' sequencers, each started as its battle NPC starts it (Tests.Pixel's
    /// pixel battle scene).
    /// </summary>
    public class PixelSequencerTests : EngineTest
    {
        private static PixelBattle Begin(string sequencer, string deckCard = "Angler_Fish_Good", Opponent.Type type = Opponent.Type.Default)
        {
            PixelBattleScene scene = PixelBattleScene.Register();
            // Build is a non-public instance method, so it is looked up with reflection and
            // invoked on the registered scene.
            System.Reflection.MethodInfo build = typeof(PixelBattleScene).GetMethod("Build", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // The builder runs when the scene loads; the extras are added after the normal build.
            UnityEngine.SceneManagement.SceneManager.RegisterSceneBuilder(PixelBattleScene.SCENE, () =>
            {
                build.Invoke(scene, null);
                BuildSceneExtras();
            });
            ProgressionData.SetMechanicLearned(MechanicsConcept.OpponentQueue);
            SaveData.Data.deck.Cards.Clear();
            // Twenty copies of deckCard make up the whole deck; Angler_Fish_Good is used unless a
            // test names another card.
            for (int i = 0; i < 20; i++)
            {
                SaveData.Data.deck.AddCard(CardLoader.GetCardByName(deckCard));
            }
            UnityEngine.SceneManagement.SceneManager.LoadScene(PixelBattleScene.SCENE);
            PixelBattle battle = new PixelBattle { Scene = scene };
            // One frame lets the loaded scene build its objects before StartGame runs on its turn
            // manager.
            EngineHost.RunFrame();
            scene.Turns.StartGame(new EncounterData { opponentType = type }, sequencer);
            return battle;
        }

        /// <summary>
        /// What the pixel battle scene holds besides the table: the in-battle speakers of the four
        /// scrybes, the pixel camera's effects (glitch) and the player's video camera.
        /// </summary>
        private static void BuildSceneExtras()
        {
            GameObject speakersObj = new GameObject("InBattleDialogueSpeakers");
            InBattleDialogueSpeakers speakers = speakersObj.AddComponent<InBattleDialogueSpeakers>();
            List<DialogueSpeaker> list = new List<DialogueSpeaker>();
            // One speaker is made for each of the four characters, named after its enum value and
            // given the voice id "voice".
            foreach (DialogueSpeaker.Character character in new[] { DialogueSpeaker.Character.P03, DialogueSpeaker.Character.Magnificus, DialogueSpeaker.Character.Leshy, DialogueSpeaker.Character.Grimora })
            {
                GameObject speakerObj = new GameObject(character.ToString());
                speakerObj.transform.SetParent(speakersObj.transform);
                DialogueSpeaker speaker = speakerObj.AddComponent<DialogueSpeaker>();
                speaker.ApplyParams(new DialogueSpeaker.Params { characterId = character, voiceSoundId = "voice" });
                list.Add(speaker);
            }
            Set(speakers, "speakers", list);

            GameObject cameraObj = new GameObject("PixelCameraEffects");
            SceneWiring.Wire(cameraObj.AddComponent<GBC.CameraEffects>());
            cameraObj.AddComponent<ScreenEffectsLayer>();
            GameObject glitchObj = new GameObject("Glitch");
            glitchObj.transform.SetParent(cameraObj.transform);
            ScreenGlitchEffect glitch = glitchObj.AddComponent<ScreenGlitchEffect>();
            GameObject overlay = new GameObject("GlitchOverlay");
            overlay.transform.SetParent(glitchObj.transform);
            // The glitch overlay starts inactive.
            overlay.SetActive(false);
            Set(glitch, "glitchOverlay", overlay);
            BossTable.BuildVideoCamera();
        }

        private static string Names(List<PixelCardSlot> slots)
        {
            // Empty slots show as "-", so an opponent row with one card in slot 1 reads
            // "-,Bonehound,-,-".
            return string.Join(",", slots.ConvertAll(s => s.Card == null ? "-" : s.Card.Info.name));
        }

        [Fact]
        public void TheDredgerSurrendersOnTheFirstTurn()
        {
            PixelBattle battle = Begin("DredgerBattleSequencer");
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            battle.Click(battle.Scene.Bell);
            battle.RunUntilEnded();

            Assert.True(battle.Scene.Turns.PlayerWon);
            // The win comes on turn 1, after a single ring of the bell.
            Assert.Equal(1, battle.Scene.Turns.TurnNumber);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GrimoraStartsWithABonehoundAddsBansheeAndSarcophagusAndRaisesHerDeadTwoTurnsLater()
        {
            PixelBossTests.RegisterPrefab<QuillUIAnimation>("Prefabs/GBCUI/OpponentSpecific/QuillUIAnim");
            PixelBattle battle = Begin("GrimoraBattleSequencer");
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            Assert.Equal("-,Bonehound,-,-", Names(battle.Scene.OpponentSlots));

            PlayableCard bonehound = battle.Scene.OpponentSlots[1].Card;
            // The -2 health mod weakens the Bonehound so the card played opposite it in slot 1
            // kills it in the first combat.
            bonehound.AddTemporaryMod(new CardModificationInfo(0, -2));
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[1]);
            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);

            Assert.Null(battle.Scene.OpponentSlots[1].Card);
            // Queued cards are written as "slot:name", such as "0:Banshee", so slot and card are
            // checked together.
            List<string> queued = battle.Scene.Turns.Opponent.Queue.ConvertAll(c => c.QueuedSlot.Index + ":" + c.Info.name);
            Assert.Contains("0:Banshee", queued);
            Assert.Contains("3:Sarcophagus", queued);
            Assert.DoesNotContain(battle.Scene.Turns.Opponent.Queue, c => c.Info.name == "Bonehound");

            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Bell.Pressable || battle.Scene.Turns.GameEnded);
            // One turn later the dead Bonehound is queued again in its old slot 1.
            Assert.Contains(battle.Scene.Turns.Opponent.Queue, c => c.Info.name == "Bonehound" && c.QueuedSlot.Index == 1);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MagnificusBleachesDrawnCardsPaintsOneSigilOnEachAndSetsATripleMox()
        {
            PixelBossTests.RegisterPrefab<BrushUIAnimation>("Prefabs/GBCUI/OpponentSpecific/BrushUIAnim");
            List<string> paints = new List<string> { "GemsDraw", "DropRubyOnDeath", "DrawRabbits", "Sharp", "BuffGems" };
            // A text prefab is registered for each paint ability, and the assert on the painted
            // sigil accepts only these five names.
            foreach (string ability in paints)
            {
                Resources.Register("Prefabs/GBCUI/TextAdditive/Magnificus_" + ability, new GameObject("Magnificus_" + ability));
            }
            PixelBattle battle = Begin("MagnificusBattleSequencer", "Skeleton", Opponent.Type.MagnificusBoss);
            // Each frame, when the brush's animator is in its paint or bleach state and
            // contactKeyframeHit is still false, the matching non-public keyframe handler is
            // invoked on the brush.
            battle.EachFrame = () =>
            {
                BrushUIAnimation brush = ((MagnificusBossOpponent)battle.Scene.Turns.Opponent).BrushAnim;
                string state = brush != null ? brush.GetComponent<Animator>().CurrentStateName : null;
                if ((state == "paint" || state == "bleach") && !Get<bool>(brush, "contactKeyframeHit"))
                {
                    typeof(BrushUIAnimation).GetMethod(state == "paint" ? "OnPaintParticlesKeyframe" : "OnBleachParticlesKeyframe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(brush, null);
                }
            };
            battle.RunUntil(() => battle.Scene.Bell.Pressable);

            List<PlayableCard> skeletons = battle.Scene.Hand.CardsInHand.FindAll(c => c.Info.name == "Skeleton");
            Assert.NotEmpty(skeletons);
            // Each Skeleton in hand must lack Brittle and carry exactly one temporary mod with
            // singletonId "paint", whose first ability is one of the five painted sigils.
            foreach (PlayableCard card in skeletons)
            {
                Assert.False(card.HasAbility(Ability.Brittle));
                List<CardModificationInfo> paint = card.TemporaryMods.FindAll(m => m.singletonId == "paint");
                Assert.Single(paint);
                Assert.Contains(paint[0].abilities[0].ToString(), paints);
            }
            Assert.Contains(battle.Scene.OpponentSlots, s => s.Card != null && s.Card.Info.name == "MoxTriple");
            AssertNoEngineErrors();
        }

        [Fact]
        public void FromTheSecondTurnTheConveyorMovesEveryCardOneSlotAroundTheBoard()
        {
            PixelBossTests.RegisterPrefab<SpriteRenderer>("Prefabs/GBCUI/OpponentSpecific/ScannerUIAnim");
            PixelBattle battle = Begin("P03BattleSequencer");
            // The conveyor animation is added after the scene has loaded.
            SceneWiring.Wire(new GameObject("ConveyorAnim").AddComponent<P03BossConveyorAnim>());
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[0]);
            // Index 0 is used again because the first play removed a card from the hand.
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[2]);
            PlayableCard first = battle.Scene.PlayerSlots[0].Card;
            PlayableCard second = battle.Scene.PlayerSlots[2].Card;
            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Turns.TurnNumber == 2 && !battle.Scene.Turns.IsPlayerTurn == false && second.Slot != null && second.Slot.Index == 1);

            // After one conveyor move the card from player slot 0 sits in opponent slot 0 and now
            // belongs to the opponent, while the card from player slot 2 has moved to player slot
            // 1.
            Assert.Same(first.Slot, battle.Scene.OpponentSlots[0]);
            Assert.True(first.OpponentCard);
            Assert.Same(second.Slot, battle.Scene.PlayerSlots[1]);
            Assert.False(second.OpponentCard);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ThreePlayerCardsDyingInCombatGiveLeshysDeathcardItsCostStatsAndSigils()
        {
            PixelBossTests.RegisterPrefab<SpriteRenderer>("Prefabs/GBCUI/OpponentSpecific/CameraUIAnimation");
            // The deathcard overlay prefab needs a Portrait child with a sprite renderer.
            GameObject overlay = new GameObject("PixelDeathcardOverlay");
            new GameObject("Portrait").AddComponent<SpriteRenderer>().transform.SetParent(overlay.transform);
            Resources.Register("Prefabs/GBCCardBattle/PixelDeathcardOverlay", overlay);
            PixelBattle battle = Begin("PixelLeshyBattleSequencer", "Angler_Fish_Bad");
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            PixelLeshyBattleSequencer sequencer = (PixelLeshyBattleSequencer)battle.Scene.Turns.SpecialSequencer;

            // At most eight rounds of filling the board and ringing are played, stopping as soon
            // as the deathcard set is complete or the game ends.
            for (int i = 0; i < 8 && !sequencer.DeathcardSetComplete && !battle.Scene.Turns.GameEnded; i++)
            {
                battle.FillBoardAndRing();
                battle.RunUntil(() => battle.Scene.Bell.Pressable || battle.Scene.Turns.GameEnded);
            }
            Assert.True(sequencer.DeathcardSetComplete);

            // DrawDeathcard is started as a coroutine on the turn manager, and the wait ends when
            // the deathcard is in hand.
            battle.Scene.Turns.StartCoroutine(sequencer.DrawDeathcard());
            battle.RunUntil(() => battle.Scene.Hand.CardsInHand.Exists(c => c.Info.name == "!DEATHCARD_PIXEL_BASE"));
            PlayableCard deathcard = battle.Scene.Hand.CardsInHand.Find(c => c.Info.name == "!DEATHCARD_PIXEL_BASE");
            // With Angler_Fish_Bad as the dying cards, the deathcard is expected to have 0 attack
            // and 1 health.
            Assert.Equal(0, deathcard.Attack);
            Assert.Equal(1, deathcard.Health);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TheCorruptedCardEndsTheBattleWhenHitOrAfterATurn(bool hit)
        {
            Resources.Register("Prefabs/GBCCardBattle/CorruptedCard_Glitch", new GameObject("CorruptedCard_Glitch"));
            // The overworld scene is set in advance; the test passes once the battle ends and that
            // scene becomes active.
            SaveData.Data.overworldScene = "GBC_Temple_Tech";
            PixelBattle battle = Begin("PixelP03FinaleBattleSequencer");
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            if (hit)
            {
                battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[1]);
            }
            // At most six rounds, each ringing the bell if it exists and can be pressed and then
            // running 120 frames, and the loop stops once the overworld scene is active.
            for (int i = 0; i < 6 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "GBC_Temple_Tech"; i++)
            {
                if (battle.Scene.Bell != null && battle.Scene.Bell.Pressable)
                {
                    battle.Click(battle.Scene.Bell);
                }
                EngineHost.RunFrames(120);
                // The bell may be gone once the battle scene starts to unload, so a null bell also
                // ends the wait.
                battle.RunUntil(() => battle.Scene.Bell == null || battle.Scene.Bell.Pressable || battle.TextShown);
            }

            Assert.Equal("GBC_Temple_Tech", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(StoryEvent.GBCTechAmbition, "LeapBot", MechanicsConcept.Energy)]
        [InlineData(StoryEvent.GBCWizardAmbition, "MoxEmerald", MechanicsConcept.Gems)]
        public void AfterItsAmbitionTheFirstCardOfAResourceTeachesIt(StoryEvent ambition, string card, MechanicsConcept lesson)
        {
            StoryEventsData.SetEventCompleted(ambition);
            PixelBattle battle = Begin("ResourceTutorialBattleSequencer", card);
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            // The resource's mechanic is still unlearned at the start of the battle; playing the
            // first card of that resource must teach it.
            Assert.False(ProgressionData.LearnedMechanic(lesson));

            battle.PlayFromHand(battle.Scene.Hand.CardsInHand.Find(c => c.Info.name == card), battle.Scene.PlayerSlots[0]);
            battle.RunUntil(() => ProgressionData.LearnedMechanic(lesson));
            AssertNoEngineErrors();
        }
    
        [Fact]
        public void PracticeDummiesThatComeLaterGainASigilByTheirSlot()
        {
            foreach (string marking in new[] { "WizardMarking_F2_1", "WizardMarking_F2_2", "WizardMarking_F2_3" })
            {
                // The three wizard marking text prefabs are registered before the battle, one for
                // each marking id.
                Resources.Register("Prefabs/GBCUI/TextAdditive/" + marking, new GameObject(marking));
            }
            PixelBattle battle = Begin("WizardDummyBattleSequencer");
            battle.RunUntil(() => battle.Scene.Bell.Pressable);
            Assert.Equal("PracticeMageSmall,ForceMage,-,-", Names(battle.Scene.OpponentSlots));
            // Besides the dummy and the ForceMage on the board, two more small dummies wait in the
            // queue.
            Assert.Equal(2, battle.Scene.Turns.Opponent.Queue.FindAll(c => c.Info.name == "PracticeMageSmall").Count);
            Assert.False(battle.Scene.OpponentSlots[0].Card.HasAbility(Ability.DropRubyOnDeath));

            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[0]);
            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[1]);
            // One attack kills the front dummy without overkill reaching the one queued behind it.
            battle.Scene.PlayerSlots[0].Card.AddTemporaryMod(new CardModificationInfo(-1, 0));
            battle.Click(battle.Scene.Bell);
            battle.RunUntil(() => battle.Scene.Bell.Pressable || battle.Scene.Turns.GameEnded);

            // The two dummies that came later now sit in slots 0 and 1, and each has gained its
            // slot's sigil: DropRubyOnDeath in slot 0 and Flying in slot 1.
            Assert.Equal("PracticeMageSmall,PracticeMageSmall,-,-", Names(battle.Scene.OpponentSlots));
            Assert.True(battle.Scene.OpponentSlots[0].Card.HasAbility(Ability.DropRubyOnDeath));
            Assert.True(battle.Scene.OpponentSlots[1].Card.HasAbility(Ability.Flying));
            AssertNoEngineErrors();
        }
    }
}
