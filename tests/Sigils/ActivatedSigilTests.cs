/*
 * Tests activated sigils. One test clicks the on-card button in a pixel battle. The rest use a
 * SigilBoard, whose Activate triggers a card's ability directly. They check that the bone or
 * energy cost is taken before the effect. An activation the player can't afford leaves resources
 * and stats untouched and shakes the card. They also check the effects of stats up, random power,
 * deal damage, draw skeleton, heal and sacrifice-to-draw.
 */
using System.Linq;
using DiskCardGame;
using GBC;
using Tests.Pixel;
using UnityEngine;
using Xunit;

namespace Tests.Sigils
{
    public class ActivatedSigilTests : EngineTest
    {
        [Fact]
        public void PixelButtonTurnsOneEnergyIntoThreeBones()
        {
            PixelBattle battle = PixelBattle.Start("Squirrel", new EncounterData());
            // A Stoat with the energy-to-bones sigil goes into the first player slot, and its
            // placement coroutine runs to the end.
            SigilBoard.Run(battle.Scene.Board.CreateCardInSlot(SigilBoard.CardWith("Stoat", Ability.ActivatedEnergyToBones), battle.Scene.PlayerSlots[0], 0f));
            PixelActivatedAbilityButton button = battle.Scene.PlayerSlots[0].Card.GetComponentInChildren<PixelActivatedAbilityButton>();
            EngineHost.RunFrame();

            battle.Click(Get<GenericUIButton>(button, "button"));
            // Waits until the trigger stack is empty and the three bones have arrived, so the
            // energy read below is final.
            battle.RunUntil(() => Singleton<GlobalTriggerHandler>.Instance.StackSize == 0 && battle.Scene.Resources.PlayerBones == 3);

            // Energy ends at zero, so the click spent the single energy that the trade costs.
            Assert.Equal(0, battle.Scene.Resources.PlayerEnergy);
            AssertNoEngineErrors();
        }
    }
}

namespace Tests.Sigils
{
    public class ActivatedSigilRuleTests : EngineTest
    {
        private readonly SigilBoard scene;

        public ActivatedSigilRuleTests()
        {
            // A fresh board is built for each test, so resources, hand and slots never carry over
            // between cases.
            scene = SigilBoard.Build();
        }

        /// <summary>
        /// The rows show stats up costing 2 bones and the energy version costing 3 energy. Rows
        /// with 1 bone or 2 energy can't pay and must leave both counts unchanged.
        /// </summary>
        [Theory]
        [InlineData(Ability.ActivatedStatsUp, 2, 0, 0, 0)]
        [InlineData(Ability.ActivatedStatsUp, 1, 6, 1, 6)]
        [InlineData(Ability.ActivatedStatsUpEnergy, 0, 3, 0, 0)]
        [InlineData(Ability.ActivatedStatsUpEnergy, 9, 2, 9, 2)]
        public void StatsUpIsPaidBeforeItActsAndShakesWhenUnaffordable(Ability ability, int bones, int energy, int bonesLeft, int energyLeft)
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", ability), scene.PlayerSlots[0]);
            scene.AddBones(bones);
            scene.AddEnergy(energy);
            // A row counts as affordable when either resource changed. For example,
            // (ActivatedStatsUp, 1, 6, 1, 6) changes neither, so it is not affordable.
            bool affordable = bonesLeft != bones || energyLeft != energy;

            scene.Activate(card, ability);

            Assert.Equal(bonesLeft, scene.Resources.PlayerBones);
            Assert.Equal(energyLeft, scene.Resources.PlayerEnergy);
            // A paid activation adds one attack and one health to the Stoat's 1/2; an unpaid one
            // leaves it at 1/2.
            Assert.Equal(affordable ? 2 : 1, card.Attack);
            Assert.Equal(affordable ? 3 : 2, card.Health);
            // The ability is marked learned only when the activation was paid, and the light_shake
            // animation plays only when it was not.
            Assert.Equal(affordable, ProgressionData.LearnedAbility(ability));
            Assert.Equal(!affordable, card.GetComponentInChildren<Animator>().PlayedStates.Contains("light_shake"));
            AssertNoEngineErrors();
        }

        [Fact]
        public void StatsUpStacksInOneModAcrossActivations()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.ActivatedStatsUp), scene.PlayerSlots[0]);
            // Six bones pay for exactly three activations at two bones each.
            scene.AddBones(6);

            for (int i = 0; i < 3; i++)
            {
                scene.Activate(card, Ability.ActivatedStatsUp);
            }

            // Three activations take the Stoat from 1/2 to 4/5, and the asserts check that all
            // three bonuses sit in a single temporary mod.
            Assert.Equal(4, card.Attack);
            Assert.Equal(5, card.Health);
            Assert.Single(card.TemporaryMods);
            AssertNoEngineErrors();
        }

        [Fact]
        public void RandomPowerRerollsOneModToANewValueEachTime()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.ActivatedRandomPowerEnergy), scene.PlayerSlots[0]);
            scene.AddEnergy(6);
            // last starts at 0, outside the 1 to 6 range, so the first comparison always passes.
            int last = 0;

            for (int i = 0; i < 6; i++)
            {
                scene.Activate(card, Ability.ActivatedRandomPowerEnergy);
                // The bonus is the attack above the Stoat's base of 1, and each reroll must differ
                // from the one before.
                int bonus = card.Attack - 1;
                Assert.InRange(bonus, 1, 6);
                Assert.NotEqual(last, bonus);
                last = bonus;
            }

            Assert.Single(card.TemporaryMods);
            // Six activations at one energy each use up all six.
            Assert.Equal(0, scene.Resources.PlayerEnergy);
            AssertNoEngineErrors();
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void DealDamageHitsTheOpposingCardForOneEnergyAndNeedsATarget(bool target)
        {
            // The card sits in player slot 1, so the card it hits is the one placed in opponent
            // slot 1.
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.ActivatedDealDamage), scene.PlayerSlots[1]);
            PlayableCard tree = target ? scene.Place("Tree", scene.OpponentSlots[1]) : null;
            scene.AddEnergy(2);

            scene.Activate(card, Ability.ActivatedDealDamage);

            // One energy is spent only when there is a card to hit; with no target, both energy
            // stay.
            Assert.Equal(target ? 1 : 2, scene.Resources.PlayerEnergy);
            if (target)
            {
                Assert.Equal(2, tree.Health);
            }
            AssertNoEngineErrors();
        }

        [Fact]
        public void DrawSkeletonPutsASkeletonInHandForOneBone()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.ActivatedDrawSkeleton), scene.PlayerSlots[0]);
            scene.AddBones(1);

            scene.Activate(card, Ability.ActivatedDrawSkeleton);

            // Single also fails if the hand holds anything besides the one Skeleton.
            Assert.Equal("Skeleton", scene.Hand.CardsInHand.Single().Info.name);
            Assert.Equal(0, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }

        [Fact]
        public void HealRestoresFullHealthForTwoBones()
        {
            PlayableCard card = scene.Place(SigilBoard.CardWith("Tree", Ability.ActivatedHeal), scene.PlayerSlots[0]);
            // Two points of damage are dealt first, so reaching 3 health shows a heal to full, not
            // a fixed amount.
            SigilBoard.Run(card.TakeDamage(2, null));
            scene.AddBones(2);

            scene.Activate(card, Ability.ActivatedHeal);

            Assert.Equal(3, card.Health);
            Assert.Equal(0, scene.Resources.PlayerBones);
            AssertNoEngineErrors();
        }

        [Fact]
        public void SacrificeDrawCardsDrawsThreeFromTheDeckThenDies()
        {
            // Five Wolves are in the deck, so three drawn leave two behind.
            BattleSceneDeck("Wolf", "Wolf", "Wolf", "Wolf", "Wolf");
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stoat", Ability.ActivatedSacrificeDrawCards), scene.PlayerSlots[0]);

            scene.Activate(card, Ability.ActivatedSacrificeDrawCards);

            Assert.Equal(3, scene.Hand.CardsInHand.Count(c => c.Info.name == "Wolf"));
            Assert.Equal(2, scene.Battle.Piles.Deck.CardsInDeck);
            // The sacrifice kills the card and clears its slot.
            Assert.True(card.Dead);
            Assert.Null(scene.PlayerSlots[0].Card);
            AssertNoEngineErrors();
        }

        private void BattleSceneDeck(params string[] cards)
        {
            Tests.Battle.BattleScene.SetDeck(cards);
            // The piles are initialized again after the deck is set, so the deck holds these
            // cards.
            SigilBoard.Run(scene.Battle.Piles.Initialize());
        }
    }
}
