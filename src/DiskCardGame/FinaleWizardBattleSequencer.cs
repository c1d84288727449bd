using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// The special sequencer of the final wizard duel, which the duel adds by name when it starts
    /// (MagnificusGameFlowManager.StartBattle). Direct damage comes off the 400-life counters
    /// instead of going on the scales.
    /// </summary>
    public class FinaleWizardBattleSequencer : SpecialBattleSequencer
    {
        public override bool PreventDamageAddedToScales
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator DamageAddedToScale(int amount, bool playerIsAttacker)
        {
            yield return MagnificusLifeManager.Instance.ShowLifeLoss(!playerIsAttacker, amount);
        }
    }
}
