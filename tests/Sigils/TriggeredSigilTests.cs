/*
 * One or a few tests per triggered sigil, each on a fresh SigilBoard table. The table is built in
 * the constructor, and xUnit creates a new instance for every test. Sigils are mostly added as
 * mods through SigilBoard.CardWith. Their effects are driven by direct damage, combat phases,
 * deaths, sacrifices or turn-end triggers, and each test then checks slots, hand contents, bones
 * or learned state.
 */
using System.Linq;
using DiskCardGame;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class TriggeredSigilTests : EngineTest
    {
        /// <summary>
        /// Readonly and built once per test instance, so no board state carries over between tests.
        /// </summary>
        private readonly SigilBoard scene;

        public TriggeredSigilTests()
        {
            scene = SigilBoard.Build();
        }

        private string[] HandNames()
        {
            return scene.Hand.CardsInHand.Select(c => c.Info.name).ToArray();
        }

        [Fact]
        public void BeesOnHitAddsABeeToTheHandForEachHit()
        {
            PlayableCard hive = scene.Place(SigilBoard.CardWith("Stump", Ability.BeesOnHit), scene.PlayerSlots[0]);
            PlayableCard attacker = scene.Place("Wolf", scene.OpponentSlots[0]);

            // The same Wolf hits the hive twice, so the hand must hold exactly two Bees.
            SigilBoard.Run(hive.TakeDamage(1, attacker));
            SigilBoard.Run(hive.TakeDamage(1, attacker));

            Assert.Equal(new[] { "Bee", "Bee" }, HandNames());
            Assert.True(ProgressionData.LearnedAbility(Ability.BeesOnHit));
            AssertNoEngineErrors();
        }

        [Fact]
        public void BombSpawnerFillsEveryEmptySlotOnBothSides()
        {
            scene.Place("Wolf", scene.OpponentSlots[2]);
            scene.Place(SigilBoard.CardWith("Stoat", Ability.BombSpawner), scene.PlayerSlots[1]);

            // With the Wolf at opponent slot 2 and the sigil card at player slot 1, each of the
            // other six slots across both four-slot rows must get a Bombbot. The opponent-side
            // ones must be opponent cards.
            Assert.Equal(new[] { "Bombbot", "Stoat", "Bombbot", "Bombbot" }, scene.PlayerSlots.Select(s => s.Card.Info.name).ToArray());
            Assert.Equal(new[] { "Bombbot", "Bombbot", "Wolf", "Bombbot" }, scene.OpponentSlots.Select(s => s.Card.Info.name).ToArray());
            Assert.All(scene.OpponentSlots, s => Assert.True(s.Card.OpponentCard));
            AssertNoEngineErrors();
        }

        /// <summary>
        /// Cases: a player digger when the player's turn ends gives 1 bone, a player digger when
        /// the other turn ends gives 0, and an opponent digger when the opponent's turn ends still
        /// gives PlayerBones 1.
        /// </summary>
        [Theory]
        [InlineData(false, true, 1)]
        [InlineData(false, false, 0)]
        [InlineData(true, false, 1)]
        public void BoneDiggerDigsOneBoneAtTheEndOfItsOwnersTurn(bool opponentCard, bool playerTurnEnd, int bones)
        {
            CardInfo digger = SigilBoard.CardWith("Stoat", Ability.BoneDigger);
            scene.Place(digger, opponentCard ? scene.OpponentSlots[0] : scene.PlayerSlots[0]);

            SigilBoard.Run(Singleton<GlobalTriggerHandler>.Instance.TriggerCardsOnBoard(Trigger.TurnEnd, true, playerTurnEnd));

            Assert.Equal(bones, scene.Resources.PlayerBones);
            // The view lock must be released once the dig is done.
            Assert.Equal(ViewLockState.Unlocked, Singleton<ViewManager>.Instance.Controller.LockState);
            AssertNoEngineErrors();
        }

        [Fact]
        public void BrittleCardDiesAfterItsOwnAttackButNotAfterAnother()
        {
            PlayableCard skeleton = scene.Place("Skeleton", scene.PlayerSlots[0]);
            PlayableCard wolf = scene.Place("Wolf", scene.PlayerSlots[1]);
            PlayableCard target = scene.Place("Tree", scene.OpponentSlots[0]);
            scene.Place("Tree", scene.OpponentSlots[1]);

            // The player's combat phase runs with the Skeleton and the Wolf each facing a Tree.
            // Only the Skeleton must die and leave its slot empty, and the Tree it hit must be
            // left at 2 health.
            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.True(skeleton.Dead);
            Assert.Null(scene.PlayerSlots[0].Card);
            Assert.False(wolf.Dead);
            Assert.Equal(2, target.Health);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CorpseEaterInHandTakesTheSlotOfACardKilledInCombat()
        {
            scene.Place("Stoat", scene.PlayerSlots[2]);
            scene.Place("Wolf", scene.OpponentSlots[2]);
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(SigilBoard.CardWith("Squirrel", Ability.CorpseEater), 0f));

            // Runs a combat phase with false as its first argument, in which the opponent's Wolf
            // is expected to kill the Stoat in slot 2. The CorpseEater Squirrel must then leave
            // the hand and fill that slot alive.
            SigilBoard.Run(scene.Combat.DoCombatPhase(false, null));

            Assert.Empty(scene.Hand.CardsInHand);
            Assert.Equal("Squirrel", scene.PlayerSlots[2].Card.Info.name);
            Assert.False(scene.PlayerSlots[2].Card.Dead);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CorpseEaterIgnoresSacrifices()
        {
            PlayableCard stoat = scene.Place("Stoat", scene.PlayerSlots[2]);
            SigilBoard.Run(Singleton<CardSpawner>.Instance.SpawnCardToHand(SigilBoard.CardWith("Squirrel", Ability.CorpseEater), 0f));

            // A sacrifice is not a combat death, so the Squirrel must stay in hand and slot 2 must
            // end empty.
            SigilBoard.Run(stoat.Sacrifice());

            Assert.Single(scene.Hand.CardsInHand);
            Assert.Null(scene.PlayerSlots[2].Card);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(Ability.CreateBells, "DausBell")]
        [InlineData(Ability.CreateDams, "Dam")]
        public void CreateAdjacentFillsEachFreeNeighbour(Ability ability, string spawned)
        {
            scene.Place("Stoat", scene.PlayerSlots[0]);
            scene.Place(SigilBoard.CardWith("Wolf", ability), scene.PlayerSlots[1]);

            // The Stoat at slot 0 occupies the left neighbour, so only slot 2 gets the spawned
            // card and slot 3 stays empty.
            Assert.Equal(new[] { "Stoat", "Wolf", spawned, null }, scene.PlayerSlots.Select(s => s.Card?.Info.name).ToArray());
            Assert.True(ProgressionData.LearnedAbility(ability));
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(Ability.CreateBells, false, "Blocked on both sides. No Chimes this time.")]
        [InlineData(Ability.CreateDams, false, "Blocked on both sides. No Dams for your Beaver.")]
        [InlineData(Ability.CreateDams, true, null)]
        public void CreateAdjacentBlockedOnBothSidesSaysSoUntilLearned(Ability ability, bool learned, string line)
        {
            if (learned)
            {
                ProgressionData.SetAbilityLearned(ability);
            }
            scene.Place("Stoat", scene.PlayerSlots[1]);

            // With the Stoat at slot 1, the card at slot 0 has no left neighbour and an occupied
            // right one. Read lines are compared in upper case, and once the sigil is learned no
            // line is expected.
            scene.Place(SigilBoard.CardWith("Wolf", ability), scene.PlayerSlots[0]);

            Assert.Equal(line == null ? new string[0] : new[] { line.ToUpperInvariant() }, SigilBoard.LinesRead.Select(l => l.ToUpperInvariant()).ToArray());
            Assert.Equal(new[] { "Wolf", "Stoat", null, null }, scene.PlayerSlots.Select(s => s.Card?.Info.name).ToArray());
            AssertNoEngineErrors();
        }

        [Fact]
        public void DeathtouchKillsAnyCardItDamages()
        {
            PlayableCard adder = scene.Place(SigilBoard.CardWith("Stoat", Ability.Deathtouch), scene.PlayerSlots[0]);
            PlayableCard tree = scene.Place("Tree", scene.OpponentSlots[0]);

            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.True(tree.Dead);
            Assert.Null(scene.OpponentSlots[0].Card);
            AssertNoEngineErrors();
        }

        [Fact]
        public void DoubleDeathMakesAFriendlyCardDieTwice()
        {
            scene.Place(SigilBoard.CardWith("Stoat", Ability.DoubleDeath), scene.PlayerSlots[0]);
            PlayableCard rabbit = scene.Place(SigilBoard.CardWith("Rabbit", Ability.DrawCopyOnDeath), scene.PlayerSlots[1]);

            // The Rabbit dies once, but next to the DoubleDeath card it must put two Rabbits in
            // hand and give 2 bones.
            SigilBoard.Run(rabbit.Die(false));

            Assert.Equal(2, HandNames().Count(n => n == "Rabbit"));
            Assert.Null(scene.PlayerSlots[1].Card);
            Assert.Equal(2, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(Ability.DrawAnt, "Ant")]
        [InlineData(Ability.DrawRabbits, "Rabbit")]
        [InlineData(Ability.DrawCopy, "Wolf")]
        public void DrawSigilsPutOneCardInHandOnResolve(Ability ability, string drawn)
        {
            scene.Place(SigilBoard.CardWith("Wolf", ability), scene.PlayerSlots[0]);

            Assert.Equal(new[] { drawn }, HandNames());
            AssertNoEngineErrors();
        }

        [Fact]
        public void DrawCopyOnDeathLeavesTemporaryModsBehind()
        {
            PlayableCard wolf = scene.Place(SigilBoard.CardWith("Wolf", Ability.DrawCopyOnDeath), scene.PlayerSlots[0]);
            // The copy in hand must have an Attack of 3, which the test reads as not carrying this
            // temporary mod.
            wolf.AddTemporaryMod(new CardModificationInfo(2, 0));

            SigilBoard.Run(wolf.Die(false));

            PlayableCard copy = scene.Hand.CardsInHand.Single();
            Assert.Equal("Wolf", copy.Info.name);
            Assert.Equal(3, copy.Attack);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(false, "MoxRuby")]
        [InlineData(true, null)]
        public void DropRubyOnDeathLeavesARubyOnlyAfterACombatDeath(bool sacrificed, string left)
        {
            PlayableCard golem = scene.Place(SigilBoard.CardWith("Stoat", Ability.DropRubyOnDeath), scene.PlayerSlots[0]);

            // Die(false) is a combat death and must leave a MoxRuby in slot 0; Die(true) is a
            // sacrifice and must leave the slot empty.
            SigilBoard.Run(golem.Die(sacrificed));

            Assert.Equal(left, scene.PlayerSlots[0].Card?.Info.name);
            AssertNoEngineErrors();
        }
    }
}
