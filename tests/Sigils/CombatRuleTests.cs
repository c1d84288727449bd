/*
 * Exercises combat rules on a bare SigilBoard. Each test places cards by name or as CardWith
 * copies carrying a sigil, drives one step (a combat phase, a death, a sacrifice or a hit) through
 * SigilBoard.Run, and then reads health, attack, bones or direct damage. Build can load a scene
 * first so that Part 3 rules apply. OpponentDamage turns the opposing row into per-slot damage for
 * comparison.
 */
using System.Linq;
using DiskCardGame;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Sigils
{
    public class CombatRuleTests : EngineTest
    {
        /// <summary>
        /// Reassigned by Build at the start of each test.
        /// </summary>
        private SigilBoard scene;

        private void Build(string sceneName = null)
        {
            // The scene is loaded before the board is built, so the board belongs to that scene;
            // null keeps the current scene.
            if (sceneName != null)
            {
                SceneManager.LoadScene(sceneName);
            }
            scene = SigilBoard.Build();
        }

        private int[] OpponentDamage()
        {
            // Reads -1 for an empty slot and otherwise MaxHealth minus Health, so a 3-health Tree
            // struck once by a 1-attack Stoat reads 1.
            return scene.OpponentSlots.Select(s => s.Card == null ? -1 : s.Card.MaxHealth - s.Card.Health).ToArray();
        }

        /// <summary>
        /// TriStrike from slot 1 hits slots 0 to 2, but from slot 0 it hits only 0 and 1.
        /// SplitStrike skips the slot straight ahead, so from slot 3 only slot 2 is hit.
        /// </summary>
        [Theory]
        [InlineData(Ability.TriStrike, 1, new[] { 1, 1, 1, 0 })]
        [InlineData(Ability.TriStrike, 0, new[] { 1, 1, 0, 0 })]
        [InlineData(Ability.SplitStrike, 1, new[] { 1, 0, 1, 0 })]
        [InlineData(Ability.SplitStrike, 3, new[] { 0, 0, 1, 0 })]
        public void MultiStrikeHitsTheOpposingSlotsOfItsSigil(Ability ability, int slot, int[] damage)
        {
            Build();
            foreach (CardSlot opposing in scene.OpponentSlots)
            {
                scene.Place("Tree", opposing);
            }
            scene.Place(SigilBoard.CardWith("Stoat", ability), scene.PlayerSlots[slot]);

            // Passing true makes this the player's attack phase, which is why damage is read from
            // the opponent's row.
            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.Equal(damage, OpponentDamage());
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true, new[] { 1, 1, 1, 0 })]
        [InlineData(false, new[] { 0, 1, 0, 0 })]
        public void CellTriStrikeStrikesThreeOnlyInsideACircuit(bool circuit, int[] damage)
        {
            Build("Part3_CardBattle");
            foreach (CardSlot opposing in scene.OpponentSlots)
            {
                scene.Place("Tree", opposing);
            }
            scene.Place(SigilBoard.CardWith("LeapBot", Ability.ConduitNull), scene.PlayerSlots[0]);
            // Conduits in slots 0 and 2 close a circuit around slot 1. Swapping the second one for
            // a Reach LeapBot breaks it, so only the slot straight ahead takes a hit.
            scene.Place(SigilBoard.CardWith("LeapBot", circuit ? Ability.ConduitNull : Ability.Reach), scene.PlayerSlots[2]);
            scene.Place(SigilBoard.CardWith("Stoat", Ability.CellTriStrike), scene.PlayerSlots[1]);

            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.Equal(damage, OpponentDamage());
            AssertNoEngineErrors();
        }

        [Fact]
        public void AllStrikeHitsEveryCardItCannotPassElseTheFirstSlot()
        {
            Build();
            PlayableCard moon = scene.Place("!GIANTCARD_MOON", scene.OpponentSlots[0]);
            scene.Place("Tree", scene.PlayerSlots[1]);
            scene.Place(SigilBoard.CardWith("Bee", Ability.Reach), scene.PlayerSlots[3]);

            // The moon in opponent slot 0 targets the player slots that hold cards, here slots 1
            // and 3.
            Assert.Equal(new[] { scene.PlayerSlots[1], scene.PlayerSlots[3] }, moon.GetOpposingSlots());

            SigilBoard.Run(scene.PlayerSlots[1].Card.Die(false));
            SigilBoard.Run(scene.PlayerSlots[3].Card.Die(false));
            // The 2.5 seconds let both deaths settle before the targets are read again; with no
            // cards left, the moon falls back to slot 0 alone.
            EngineHost.RunSeconds(2.5f);

            Assert.Equal(new[] { scene.PlayerSlots[0] }, moon.GetOpposingSlots());
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A Wolf deals 2 to a Stoat and 3 to a Tree. A Bee flies over a Stoat for 1 direct damage
        /// but is stopped by a Tree. PreventAttack zeroes the Wolf's attack, yet a Bee still passes
        /// a PreventAttack Stump and is blocked only by a PreventAttack Tree.
        /// </summary>
        [Theory]
        [InlineData("Wolf", "Stoat", 2, 0)]
        [InlineData("Wolf", "Tree", 3, 0)]
        [InlineData("Bee", "Stoat", 0, 1)]
        [InlineData("Bee", "Tree", 1, 0)]
        [InlineData("Wolf", "Stump+PreventAttack", 0, 0)]
        [InlineData("Bee", "Stump+PreventAttack", 0, 1)]
        [InlineData("Bee", "Tree+PreventAttack", 0, 0)]
        public void FlyersPassCardsWithoutReachAndPreventAttackBlocks(string attacker, string defender, int damageToCard, int direct)
        {
            Build();
            string[] parts = defender.Split('+');
            // Any text after '+' adds the PreventAttack sigil, since only the number of parts is
            // checked.
            CardInfo defenderInfo = parts.Length > 1 ? SigilBoard.CardWith(parts[0], Ability.PreventAttack) : CardLoader.GetCardByName(parts[0]);
            PlayableCard target = scene.Place(defenderInfo, scene.OpponentSlots[0]);
            scene.Place(attacker, scene.PlayerSlots[0]);

            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.Equal(damageToCard, target.MaxHealth - target.Health);
            Assert.Equal(direct, scene.Combat.DamageDealtThisPhase);
            AssertNoEngineErrors();
        }

        [Fact]
        public void FaceDownCardsAreAttackedDirectly()
        {
            Build();
            PlayableCard target = scene.Place("Tree", scene.OpponentSlots[0]);
            // Face down, the Tree is passed over: it keeps all 3 health and the Stoat's 1 damage
            // counts as direct.
            target.SetFaceDown(true, true);
            scene.Place("Stoat", scene.PlayerSlots[0]);

            SigilBoard.Run(scene.Combat.DoCombatPhase(true, null));

            Assert.Equal(3, target.Health);
            Assert.Equal(1, scene.Combat.DamageDealtThisPhase);
            AssertNoEngineErrors();
        }

        [Fact]
        public void ShieldEatsOneWholeHitThenIsGone()
        {
            Build();
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.DeathShield), scene.PlayerSlots[0]);

            // The shield absorbs the whole 10-damage hit, so the Stoat stays at 2 health. The next
            // 1-damage hit lands, and the spent shield then shows among the hidden abilities.
            SigilBoard.Run(card.TakeDamage(10, null));
            Assert.False(card.Dead);
            Assert.Equal(2, card.Health);

            SigilBoard.Run(card.TakeDamage(1, null));
            Assert.Equal(1, card.Health);
            Assert.Contains(Ability.DeathShield, card.Status.hiddenAbilities);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SacrificialCardSurvivesBeingSacrificed()
        {
            Build();
            PlayableCard cat = scene.Place(SigilBoard.CardWith("Stoat", Ability.Sacrificial), scene.PlayerSlots[0]);

            // After Sacrifice the card stays alive in its slot and yields no bone.
            SigilBoard.Run(cat.Sacrifice());

            Assert.False(cat.Dead);
            Assert.Equal(cat, scene.PlayerSlots[0].Card);
            Assert.Equal(0, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// A plain death gives 1 bone at once, and QuadrupleBones gives 0 here. PermaDeath gives 1
        /// bone but takes about 1.25 seconds longer, with 0.2 seconds of slack.
        /// </summary>
        [Theory]
        [InlineData(Ability.None, 1, 0f)]
        [InlineData(Ability.QuadrupleBones, 0, 0f)]
        [InlineData(Ability.PermaDeath, 1, 1.25f)]
        public void DeathGivesOneBoneUnlessQuadrupleBonesAndPermaDeathTakesLonger(Ability ability, int bones, float extraTime)
        {
            Build();
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", ability), scene.PlayerSlots[0]);
            float start = Time.time;

            SigilBoard.Run(card.Die(false));

            Assert.Equal(bones, scene.Resources.PlayerBones);
            Assert.InRange(Time.time - start, extraTime, extraTime + 0.2f);
            AssertNoEngineErrors();
        }

        [Fact]
        public void NeighbourAndEnemyBuffsAddUp()
        {
            Build();
            // The Stoat's 1 attack plus 1 from each buffing neighbour makes 3. A DebuffEnemy card
            // opposite lowers it to 2, and a BuffEnemy mod on that same card brings it back to 3.
            PlayableCard stoat = scene.Place("Stoat", scene.PlayerSlots[1]);
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.BuffNeighbours), scene.PlayerSlots[0]);
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.BuffNeighbours), scene.PlayerSlots[2]);
            Assert.Equal(3, stoat.Attack);

            PlayableCard enemy = scene.Place(SigilBoard.CardWith("Stump", Ability.DebuffEnemy), scene.OpponentSlots[1]);
            Assert.Equal(2, stoat.Attack);
            enemy.AddTemporaryMod(new CardModificationInfo(Ability.BuffEnemy));
            Assert.Equal(3, stoat.Attack);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GiantLosesOneAttackPerDebufferAcrossTheBoard()
        {
            Build();
            PlayableCard moon = scene.Place("!GIANTCARD_MOON", scene.OpponentSlots[0]);
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.DebuffEnemy), scene.PlayerSlots[2]);
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.BuffEnemy), scene.PlayerSlots[0]);
            // The moon reads 0 attack with one debuffer and one buffer on the board. After a +2
            // mod and a second debuffer it reads 0 + 2 − 2 + 1 = 1, even though the debuffers
            // don't face it.
            Assert.Equal(0, moon.Attack);

            moon.AddTemporaryMod(new CardModificationInfo(2, 0));
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.DebuffEnemy), scene.PlayerSlots[3]);
            Assert.Equal(1, moon.Attack);
            AssertNoEngineErrors();
        }

        [Fact]
        public void GemsBuffGemCardsAndGemifiedCards()
        {
            Build();
            PlayableCard ruby = scene.Place("MoxRuby", scene.PlayerSlots[0]);
            // The MoxRuby three slots away from the BuffGems card is expected at 1 attack.
            scene.Place(SigilBoard.CardWith("Squirrel", Ability.BuffGems), scene.PlayerSlots[3]);
            Assert.Equal(1, ruby.Attack);

            CardInfo gemified = CardLoader.GetCardByName("LeapBot");
            // With the gemify mod and no gems in play, the LeapBot's cost, attack and health all
            // read 1.
            gemified.Mods.Add(new CardModificationInfo { gemify = true });
            PlayableCard bot = scene.Place(gemified, scene.PlayerSlots[1]);
            Assert.Equal(new[] { 1, 1, 1 }, new[] { bot.EnergyCost, bot.Attack, bot.MaxHealth });

            // Adding a Blue and a Green gem moves the cost from 1 to 0 and max health from 1 to 3,
            // while attack stays at 1.
            SigilBoard.Run(scene.Resources.AddGem(GemType.Blue));
            SigilBoard.Run(scene.Resources.AddGem(GemType.Green));
            Assert.Equal(new[] { 0, 1, 3 }, new[] { bot.EnergyCost, bot.Attack, bot.MaxHealth });
            AssertNoEngineErrors();
        }
    }
}
