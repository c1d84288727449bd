/*
 * Starts each pixel boss through its special battle sequencer and checks what happens when it
 * loses a life. RegisterPrefab supplies the boss UI prefabs that the sequencers load by path.
 * StartBoss passes the sequencer name through to StartGame. SkullLives reads the life count shown
 * on the boss skull. The Magnificus and P03 tests must set things up before the first frame, so
 * they call Begin and then run to the bell themselves.
 */
using System.Collections.Generic;
using DiskCardGame;
using GBC;
using UnityEngine;
using Xunit;
using static Tests.Pixel.SceneWiring;

namespace Tests.Pixel
{
    /// <summary>
    /// The pixel bosses, each started by its battle sequencer as a boss NPC starts it.
    /// </summary>
    public class PixelBossTests : EngineTest
    {
        /// <summary>
        /// Names the prefab after the last path segment: a path ending in /QuillUIAnim gives
        /// QuillUIAnim. An Animator is added before the component of type T.
        /// </summary>
        internal static void RegisterPrefab<T>(string path) where T : Component
        {
            GameObject prefab = null;
            EngineHost.Build(() =>
            {
                prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
                prefab.AddComponent<Animator>();
                Wire(prefab.AddComponent<T>());
                EngineHost.MakePrefab(prefab);
            });
            // Registered after the build callback has assigned the prefab.
            Resources.Register(path, prefab);
        }

        private static PixelBattle StartBoss(string sequencer, Opponent.Type type = Opponent.Type.Default)
        {
            PixelBattleScene.Register();
            return PixelBattle.Start("Angler_Fish_Good", new EncounterData { opponentType = type }, 20, sequencer);
        }

        private static int SkullLives(PixelBattle battle)
        {
            // The first digit renderer shows one sprite out of firstDigitSprites. That sprite's
            // index is the number shown, so the sprite at index 2 reads as two lives, and a sprite
            // not in the array gives -1.
            PixelNumeral numeral = EngineTestAccess.Get<PixelNumeral>(battle.Scene.Skull, "numeral");
            Sprite shown = EngineTestAccess.Get<SpriteRenderer[]>(numeral, "digitRenderers")[0].sprite;
            return System.Array.IndexOf(EngineTestAccess.Get<Sprite[]>(numeral, "firstDigitSprites"), shown);
        }

        [Fact]
        public void GrimoraLosesALifeOnTheSkullThenWipesTheBoardAndReturnsFreeZeroOnes()
        {
            StoryEventsData.SetEventCompleted(StoryEvent.LukeVOPart2Grimora);
            RegisterPrefab<QuillUIAnimation>("Prefabs/GBCUI/OpponentSpecific/QuillUIAnim");
            PixelBattle battle = StartBoss("GrimoraBattleSequencer");
            // The skull shows two lives before the first turn.
            Assert.Equal(2, SkullLives(battle));

            battle.FillBoardAndRing();
            battle.RunUntil(() => battle.Scene.Bell.Pressable);

            Assert.Equal(1, battle.Scene.Turns.Opponent.NumLives);
            Assert.Equal(1, SkullLives(battle));
            Assert.All(battle.Scene.PlayerSlots, x => Assert.Null(x.Card));
            // The returned cards are the deck card with 0 attack. At least four are required, and
            // each must have 1 health and be playable for free.
            List<PlayableCard> returned = battle.Scene.Hand.CardsInHand.FindAll(x => x.Info.name == "Angler_Fish_Good" && x.Attack == 0);
            Assert.True(returned.Count >= 4);
            Assert.All(returned, x => Assert.True(x.Health == 1 && x.CanPlay()));
            Assert.Contains(battle.Scene.Turns.Opponent.Queue, x => x.Info.name == "Zombie");
            QuillUIAnimation quill = ((GrimoraBossOpponent)battle.Scene.Turns.Opponent).QuillAnimation;
            Assert.Equal("R.I.P. All Your Cards", EngineTestAccess.Get<PixelText>(quill, "line1").Text);
            AssertNoEngineErrors();
        }

        [Fact]
        public void MagnificusPhaseTwoIsOneLineAndTheLastLifeEndsOnTheDefeatLine()
        {
            RegisterPrefab<BrushUIAnimation>("Prefabs/GBCUI/OpponentSpecific/BrushUIAnim");
            foreach (string ability in new[] { "GemsDraw", "DropRubyOnDeath", "DrawRabbits", "Sharp", "BuffGems" })
            {
                Resources.Register("Prefabs/GBCUI/TextAdditive/Magnificus_" + ability, new GameObject("Magnificus_" + ability));
            }
            PixelBattleScene.Register();
            PixelBattle battle = PixelBattle.Begin("Angler_Fish_Good", new EncounterData { opponentType = Opponent.Type.MagnificusBoss }, 20, "MagnificusBattleSequencer");
            // The brush clips' contact keyframes, as the animation would send them.
            battle.EachFrame = () =>
            {
                // BrushAnim is null until the opponent has made it. While it is null the state
                // stays null and nothing is invoked.
                BrushUIAnimation brush = ((MagnificusBossOpponent)battle.Scene.Turns.Opponent).BrushAnim;
                string state = brush != null ? brush.GetComponent<Animator>().CurrentStateName : null;
                // Fires only in the paint or bleach state while contactKeyframeHit is false. The
                // matching non-public keyframe handler is called by reflection, standing in for
                // the animation event.
                if ((state == "paint" || state == "bleach") && !Get<bool>(brush, "contactKeyframeHit"))
                {
                    typeof(BrushUIAnimation).GetMethod(state == "paint" ? "OnPaintParticlesKeyframe" : "OnBleachParticlesKeyframe", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(brush, null);
                }
            };
            // Begin stops before the first frame, so this run to the bell happens after EachFrame
            // is in place.
            battle.RunUntil(() => battle.Scene.Bell.Pressable);

            battle.FillBoardAndRing();
            // Waits for both conditions: the boss down to one life and the bell ready for the next
            // turn.
            battle.RunUntil(() => battle.Scene.Turns.Opponent.NumLives == 1 && battle.Scene.Bell.Pressable);
            Assert.Contains("Now for my second phase.", battle.Messages);

            battle.PlayUntilEnded();
            Assert.True(battle.Scene.Turns.PlayerWon);
            // The defeat line must be the last message read on.
            Assert.Equal("You have beaten me.", battle.Messages[battle.Messages.Count - 1]);
            AssertNoEngineErrors();
        }

        [Fact]
        public void LeshyPhaseTwoTakesTheHandDealsDeathcardsAndMoleMan()
        {
            RegisterPrefab<SpriteRenderer>("Prefabs/GBCUI/OpponentSpecific/CameraUIAnimation");
            GameObject overlay = new GameObject("PixelDeathcardOverlay");
            new GameObject("Portrait").AddComponent<SpriteRenderer>().transform.SetParent(overlay.transform);
            Resources.Register("Prefabs/GBCCardBattle/PixelDeathcardOverlay", overlay);
            PixelBattle battle = StartBoss("PixelLeshyBattleSequencer");
            List<PlayableCard> hand = new List<PlayableCard>();

            // Plays turns while the boss still has two lives, at most six. The hand is copied
            // before each turn, so the later check compares against the hand held just before
            // phase two.
            for (int i = 0; i < 6 && battle.Scene.Turns.Opponent.NumLives == 2; i++)
            {
                hand = new List<PlayableCard>(battle.Scene.Hand.CardsInHand);
                battle.FillBoardAndRing();
                battle.RunUntil(() => battle.Scene.Bell.Pressable);
            }

            Assert.Equal(1, battle.Scene.Turns.Opponent.NumLives);
            // No card held before the last turn is still in hand.
            Assert.DoesNotContain(battle.Scene.Hand.CardsInHand, hand.Contains);
            Assert.Equal(4, battle.Scene.Hand.CardsInHand.FindAll(x => x.Info.name == "!DEATHCARD_PIXEL_BASE").Count);
            Assert.Contains(battle.Scene.OpponentSlots, x => x.Card != null && x.Card.Info.name == "MoleMan");
            Assert.Equal("PixelLeshy_P2", battle.Scene.Turns.Opponent.Blueprint.name);
            AssertNoEngineErrors();
        }

        [Fact]
        public void P03CopiesTheStrongestPlayerCardIntoFourOpponentSlots()
        {
            RegisterPrefab<SpriteRenderer>("Prefabs/GBCUI/OpponentSpecific/ScannerUIAnim");
            PixelBattleScene.Register();
            PixelBattle battle = PixelBattle.Begin("Angler_Fish_Good", new EncounterData(), 20, "P03BattleSequencer");
            // Built after Begin has started the game but before any frame runs.
            Wire(new GameObject("ConveyorAnim").AddComponent<P03BossConveyorAnim>());
            battle.RunUntil(() => battle.Scene.Bell.Pressable);

            battle.PlayFromHand(battle.Scene.Hand.CardsInHand[0], battle.Scene.PlayerSlots[1]);
            // The temporary +1 attack mod makes this card the strongest, and the four copies are
            // expected to carry it as attack 2.
            battle.Scene.PlayerSlots[1].Card.AddTemporaryMod(new CardModificationInfo(1, 0));
            battle.FillBoardAndRing();
            battle.RunUntil(() => battle.Scene.Turns.Opponent.NumLives == 1 && battle.Scene.Bell.Pressable);

            Assert.All(battle.Scene.OpponentSlots, x => Assert.Equal("Angler_Fish_Good", x.Card.Info.name));
            Assert.All(battle.Scene.OpponentSlots, x => Assert.Equal(2, x.Card.Attack));
            AssertNoEngineErrors();
        }

        [Fact]
        public void FinaleOpponentWinsBackTheLifeItLoses()
        {
            Resources.Register("Prefabs/GBCCardBattle/CorruptedCard_Glitch", new GameObject("CorruptedCard_Glitch"));
            PixelBattle battle = StartBoss("PixelP03FinaleBattleSequencer");
            PixelP03FinaleBossOpponent p03 = (PixelP03FinaleBossOpponent)battle.Scene.Turns.Opponent;
            // The finale opponent starts without having lost a life.
            Assert.False(p03.LostLife);

            battle.FillBoardAndRing();
            battle.RunUntil(() => p03.LostLife && battle.Scene.Bell.Pressable);

            // After losing a life the finale opponent is back at two lives, both in NumLives and
            // on the skull.
            Assert.Equal(2, p03.NumLives);
            Assert.Equal(2, SkullLives(battle));
            AssertNoEngineErrors();
        }
    }
}
