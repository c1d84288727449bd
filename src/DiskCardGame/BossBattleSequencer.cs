using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// Base for boss battles. The sequencer for a boss is named after its opponent type, and a win
    /// completes the boss's defeated story event.
    /// </summary>
    public abstract class BossBattleSequencer : SpecialBattleSequencer
    {
        public abstract Opponent.Type BossType { get; }

        protected abstract StoryEvent DefeatedStoryEvent { get; }

        /// <summary>
        /// The boss type without its "Boss" suffix plus "BattleSequencer", e.g. ProspectorBoss gives
        /// "ProspectorBattleSequencer". Null when no such sequencer class exists, so the battle runs
        /// without one.
        /// </summary>
        public static string GetSequencerIdForBoss(Opponent.Type bossType)
        {
            string sequencerId = bossType.ToString().Replace("Boss", "") + "BattleSequencer";
            if (CustomType.GetType("DiskCardGame", sequencerId) == null)
            {
                return null;
            }
            return sequencerId;
        }

        /// <summary>
        /// A plain encounter against the boss, with no start conditions. nodeData may be null.
        /// Subclasses fill in the turn plan.
        /// </summary>
        public override EncounterData BuildCustomEncounter(CardBattleNodeData nodeData)
        {
            EncounterData encounterData = new EncounterData();
            encounterData.opponentType = this.BossType;
            return encounterData;
        }

        public override IEnumerator GameEnd(bool playerWon)
        {
            if (playerWon)
            {
                StoryEventsData.SetEventCompleted(this.DefeatedStoryEvent, false, true);
            }
            yield break;
        }
    }
}
