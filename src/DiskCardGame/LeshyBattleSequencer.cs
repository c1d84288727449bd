/*
 * Drives the battle-level side of the Leshy boss fight. It builds the encounter from a fixed
 * blueprint plus a starting card, and advances the opponent's mask cycle at every opponent upkeep.
 * It forwards card resolve and slot-assignment events to the opponent so an active fish hook can
 * react. It also plays two dialogue lines, each at most once per sequencer instance, guarded by
 * the two bool fields.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace DiskCardGame
{
    public class LeshyBattleSequencer : Part1BossBattleSequencer
    {
        /// <summary>
        /// Set when the moon death dialogue starts; RespondsToOtherCardDie checks it so later moon
        /// deaths are ignored.
        /// </summary>
        private bool playedMoonDeathDialogue;

        private bool playedStinkyMoonDialogue;

        protected override StoryEvent DefeatedStoryEvent => StoryEvent.LeshyDefeated;

        public override Opponent.Type BossType => Opponent.Type.LeshyBoss;

        /// <summary>
        /// The "as" cast yields null if the current opponent is any other type, and the members
        /// below dereference it, so they assume the Leshy boss opponent is active.
        /// </summary>
        private LeshyBossOpponent Leshy
        {
            get
            {
                return TurnManager.Instance.Opponent as LeshyBossOpponent;
            }
        }

        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData customEncounter = base.BuildCustomEncounter(nodeData);

            EncounterBlueprintData blueprint = ResourceBank.Get<EncounterBlueprintData>("Data/EncounterBlueprints/Part1/LeshyBossP1");
            // Replaces whatever turn plan the base encounter built with one generated from the
            // Leshy blueprint.
            customEncounter.opponentTurnPlan = EncounterBuilder.BuildOpponentTurnPlan(blueprint, 20, false);

            // always spawn a single Mole Man as part of the first phase
            EncounterData.StartCondition moleStartCondition = new EncounterData.StartCondition();
            // Slot index 2 is the third opponent slot, so the fight always opens with that card
            // already on the board.
            moleStartCondition.cardsInOpponentSlots[2] = CardLoader.GetCardByName("MoleMan");
            customEncounter.startConditions.Add(moleStartCondition);

            return customEncounter;
        }

        public override IEnumerator OpponentUpkeep()
        {
            // The mask step runs before the dialogue check, and base.OpponentUpkeep is not called,
            // so the Part 1 loop-volume raise on source 1 does not happen in this fight.
            yield return Leshy.AdvanceMaskState();

            if (!playedStinkyMoonDialogue)
            {
                // Requires a DebuffEnemy card among the slots from GetSlots(true) and a
                // Giant-trait card among the slots from GetSlots(false); until both hold, the
                // check repeats every opponent upkeep.
                if (BoardManager.Instance.GetSlots(true).Exists(x => x.Card != null && x.Card.HasAbility(Ability.DebuffEnemy)) &&
                    BoardManager.Instance.GetSlots(false).Exists(x => x.Card != null && x.Card.Info.HasTrait(Trait.Giant)))
                {
                    yield return new WaitForSeconds(0.5f);
                    yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossStinkyMoon", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
                    playedStinkyMoonDialogue = true;
                }
            }
        }

        /// <summary>
        /// Empty override so the base class does not fade loop source 1, which this fight uses for
        /// its own mask and moon tracks.
        /// </summary>
        public override IEnumerator PlayerUpkeep()
        {
            yield break;
        }

        /// <summary>
        /// Always true; the opponent's handler decides whether anything happens.
        /// </summary>
        public override bool RespondsToOtherCardResolve(PlayableCard otherCard)
        {
            return true;
        }

        public override IEnumerator OnOtherCardResolve(PlayableCard otherCard)
        {
            yield return this.Leshy.OnOtherCardResolve(otherCard);
        }

        public override bool RespondsToOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            return true;
        }

        public override IEnumerator OnOtherCardAssignedToSlot(PlayableCard otherCard)
        {
            yield return this.Leshy.OnOtherCardAssignedToSlot(otherCard);
        }

        public override bool RespondsToOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            // Only combat deaths count, and the name test is a case-insensitive substring match,
            // e.g. "!GIANTCARD_MOON" lowercases to "!giantcard_moon", which contains "moon".
            return fromCombat && !playedMoonDeathDialogue && card.Info.name.ToLowerInvariant().Contains("moon");
        }

        public override IEnumerator OnOtherCardDie(PlayableCard card, CardSlot deathSlot, bool fromCombat, PlayableCard killer)
        {
            AudioController.Instance.StopAllLoops();
            AudioController.Instance.SetLoopAndPlay("cabin_ambience", 0, true, true);
            // The flag is set before the waits, so a second moon death during this coroutine
            // already fails the response check.
            playedMoonDeathDialogue = true;
            yield return new WaitForSeconds(1f);
            ViewManager.Instance.SwitchToView(View.Default, false, false);
            yield return new WaitForSeconds(0.1f);
            yield return TextDisplayer.Instance.PlayDialogueEvent("LeshyBossMoonDestroyed", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
        }
    }
}
