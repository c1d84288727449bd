/*
 * Tests how sigils are learned, cued, listed, picked at random and deduplicated. Board tests build
 * a fresh SigilBoard table and place cards through its Place helper, which runs the board's
 * card-creation coroutine to its end. They then check progression data, the dialogue lines
 * SigilBoard recorded while it waited, and engine errors. Catalogue and pick tests call
 * AbilitiesUtil directly, after marking abilities learned in ProgressionData, because the
 * learned-only filter reads that state.
 */
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;
using Tests.Pixel;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests.Sigils
{
    public class SigilBaseTests : EngineTest
    {
        /// <summary>
        /// Loads the card by name and overwrites its printed ability list through Set, so the sigil
        /// counts as printed. SigilBoard.CardWith adds it as a mod instead, and the theory below
        /// contrasts the two.
        /// </summary>
        private static CardInfo Printed(string card, Ability ability)
        {
            CardInfo info = CardLoader.GetCardByName(card);
            Set(info, "abilities", new List<Ability> { ability });
            return info;
        }

        [Fact]
        public void FirstTriggerOfAPrintedPlayerSigilTeachesItWithItsDialogueOnce()
        {
            SigilBoard scene = SigilBoard.Build();

            // The same printed sigil is played twice, so LinesRead.Single() fails if the second
            // trigger also shows the learned dialogue.
            scene.Place(Printed("Wolf", Ability.DrawRabbits), scene.PlayerSlots[0]);
            scene.Place(Printed("Wolf", Ability.DrawRabbits), scene.PlayerSlots[1]);

            Assert.True(ProgressionData.LearnedAbility(Ability.DrawRabbits));
            string line = AbilitiesUtil.GetInfo(Ability.DrawRabbits).abilityLearnedDialogue.lines[0].text;
            // ParseDialogueCodes, with a null second argument, turns the raw dialogue entry into
            // the shown text before it is compared with what SigilBoard read off the text
            // displayer; case is ignored.
            Assert.Equal(DialogueParser.ParseDialogueCodes(line, null), SigilBoard.LinesRead.Single(), ignoreCase: true);
            Assert.Contains(Ability.DrawRabbits, Singleton<GlobalTriggerHandler>.Instance.AbilitiesTriggeredThisTurn);
            AssertNoEngineErrors();
        }

        /// <summary>
        /// The cases are a printed sigil on an opponent card and a mod-added sigil on a player
        /// card. In both, the sigil must end up learned with no dialogue line read.
        /// </summary>
        [Theory]
        [InlineData(true, false)]
        [InlineData(false, true)]
        public void SigilsOnOpponentCardsOrAddedByModsAreLearnedSilently(bool printed, bool player)
        {
            SigilBoard scene = SigilBoard.Build();
            CardInfo info = printed ? Printed("Wolf", Ability.DrawRabbits) : SigilBoard.CardWith("Wolf", Ability.DrawRabbits);

            scene.Place(info, (player ? scene.PlayerSlots : scene.OpponentSlots)[0]);

            Assert.True(ProgressionData.LearnedAbility(Ability.DrawRabbits));
            Assert.Empty(SigilBoard.LinesRead);
            AssertNoEngineErrors();
        }

        [Fact]
        public void InMagnificusScenesTheTriggerCuePlaysTheWizardPortraitAnimation()
        {
            SceneManager.LoadScene("Magnificus_CardBattle");
            WizardBattle3DPortrait portrait = null;
            // The extra callback wires one portrait slot over player slot 0, with ten empty number
            // meshes and a portrait flagged as having an ability trigger animation. It also adds a
            // slot manager whose only player slot is that one and whose opponent list is empty.
            SigilBoard scene = SigilBoard.Build(s =>
            {
                WizardBattlePortraitSlot portraitSlot = SceneWiring.Wire(new GameObject("PortraitSlot").AddComponent<WizardBattlePortraitSlot>());
                Set(portraitSlot, "cardSlot", s.PlayerSlots[0]);
                Set(portraitSlot, "numberMeshes", Enumerable.Range(0, 10).Select(i => new Mesh()).ToList());
                portrait = SceneWiring.Wire(new GameObject("Portrait").AddComponent<WizardBattle3DPortrait>());
                Set(portrait, "hasAbilityTriggerAnim", true);
                Set(portraitSlot, "<WizardPortrait>k__BackingField", portrait);
                WizardPortraitSlotManager slots = SceneWiring.Wire(new GameObject("PortraitSlots").AddComponent<WizardPortraitSlotManager>());
                Set(slots, "playerSlots", new List<WizardBattlePortraitSlot> { portraitSlot });
                Set(slots, "opponentSlots", new List<WizardBattlePortraitSlot>());
            });
            // Both cards are placed with resolveTriggers false, so only the damage below fires the
            // sigil.
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stump", Ability.BeesOnHit), scene.PlayerSlots[0], false);
            List<View> views = new List<View>();
            // Records every view change, so the first view switched to after the hit can be
            // checked.
            scene.Battle.Views.ViewChanged += (newView, oldView) => views.Add(newView);
            float start = Time.time;

            // One point of damage fires BeesOnHit. Its cue is expected to set the portrait
            // animator's "ability" trigger, switch first to WizardBattleUnits, and take at least
            // half a second of game time.
            SigilBoard.Run(card.TakeDamage(1, scene.Place("Wolf", scene.OpponentSlots[0], false)));

            Assert.True(Get<Animator>(portrait, "anim").IsTriggerSet("ability"));
            Assert.Equal(View.WizardBattleUnits, views[0]);
            Assert.True(Time.time - start >= 0.5f);
            AssertNoEngineErrors();
        }

        [Fact]
        public void CatalogueFiltersByLearnedUsablePowerAndCategory()
        {
            ProgressionData.SetAbilityLearned(Ability.BeesOnHit);
            ProgressionData.SetAbilityLearned(Ability.Sharp);

            // From the assertions: the first flag limits the list to learned abilities and the
            // second to opponent-usable ones, and the two numbers bound power level (0 to 5 here,
            // 2 to 3 below).
            List<Ability> all = AbilitiesUtil.GetAbilities(false, false, 0, 5, AbilityMetaCategory.Part1Modular);
            List<Ability> opponent = AbilitiesUtil.GetAbilities(false, true, 2, 3, AbilityMetaCategory.Part1Modular);
            List<Ability> learned = AbilitiesUtil.GetAbilities(true);

            Assert.Contains(Ability.BeesOnHit, all);
            Assert.All(all, a => Assert.Contains(AbilityMetaCategory.Part1Modular, AbilitiesUtil.GetInfo(a).metaCategories));
            Assert.All(opponent, a => Assert.True(AbilitiesUtil.GetInfo(a).opponentUsable && AbilitiesUtil.GetInfo(a).powerLevel >= 2 && AbilitiesUtil.GetInfo(a).powerLevel <= 3));
            // BeesOnHit is learned and in the full list but expected outside the opponent 2 to 3
            // filter, so the opponent list must be strictly shorter.
            Assert.True(opponent.Count < all.Count);
            Assert.DoesNotContain(Ability.BeesOnHit, opponent);
            // The learned-only list must equal the full Part1Modular list filtered by
            // LearnedAbility, in the same order.
            Assert.Equal(all.Where(ProgressionData.LearnedAbility), learned);
            Assert.Contains(Ability.BeesOnHit, learned);
        }

        [Fact]
        public void SeededPickRepeatsForASeedAndFallsBackToSharp()
        {
            // Arguments are seed 5 and a power window of 6 to 9; when that window yields nothing,
            // the pick is expected to fall back to Sharp.
            Assert.Equal(Ability.Sharp, AbilitiesUtil.GetRandomAbility(5, false, false, 6, 9));
            ProgressionData.SetAbilityLearned(Ability.BeesOnHit);
            ProgressionData.SetAbilityLearned(Ability.DrawRabbits);
            ProgressionData.SetAbilityLearned(Ability.Deathtouch);

            // Seeds 0 to 19 over learned abilities. A second pass must give the same picks, at
            // least two must differ, and each must be a learned ability.
            Ability[] picks = Enumerable.Range(0, 20).Select(seed => AbilitiesUtil.GetRandomAbility(seed, true)).ToArray();

            Assert.Equal(picks, Enumerable.Range(0, 20).Select(seed => AbilitiesUtil.GetRandomAbility(seed, true)).ToArray());
            Assert.True(picks.Distinct().Count() > 1);
            Assert.All(picks, p => Assert.Contains(p, AbilitiesUtil.GetAbilities(true)));
        }

        [Fact]
        public void OnlyTheLastCopyOfANonStackingSigilIsKept()
        {
            // Worked example: Flying, BeesOnHit, Flying, BeesOnHit, Flying becomes BeesOnHit,
            // BeesOnHit, Flying. Only the last Flying survives, while both stacking BeesOnHit
            // copies stay in order; the list is changed in place.
            List<Ability> abilities = new List<Ability> { Ability.Flying, Ability.BeesOnHit, Ability.Flying, Ability.BeesOnHit, Ability.Flying };

            AbilitiesUtil.RemoveNonDistinctNonStacking(abilities);

            Assert.Equal(new[] { Ability.BeesOnHit, Ability.BeesOnHit, Ability.Flying }, abilities);
        }

        [Fact]
        public void StackingSigilsGetOneBehaviourPerCopy()
        {
            SigilBoard scene = SigilBoard.Build();
            // Two BeesOnHit mods on one Stump: a single hit must attach two BeesOnHit behaviours
            // and put two cards in hand.
            PlayableCard card = scene.Place(SigilBoard.CardWith("Stump", Ability.BeesOnHit, Ability.BeesOnHit), scene.PlayerSlots[0]);

            SigilBoard.Run(card.TakeDamage(1, scene.Place("Wolf", scene.OpponentSlots[0])));

            Assert.Equal(2, card.GetComponents<BeesOnHit>().Length);
            Assert.Equal(2, scene.Hand.CardsInHand.Count);
            AssertNoEngineErrors();
        }
    }
}
