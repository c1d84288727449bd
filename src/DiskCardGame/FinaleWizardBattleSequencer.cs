using System.Collections;

namespace DiskCardGame
{
    /// <summary>
    /// The special sequencer of the final wizard duel, which the duel adds by name when it starts
    /// (MagnificusGameFlowManager.StartBattle). Direct damage comes off the 400-life counters
    /// instead of going on the scales. The wizard resists once at half life, and a side's life
    /// reaching 0 ends the battle (as the damage race does) and then the wizard's scene.
    /// </summary>
    public class FinaleWizardBattleSequencer : SpecialBattleSequencer
    {
        private bool resisted;

        public override bool PreventDamageAddedToScales
        {
            get
            {
                return true;
            }
        }

        public override IEnumerator DamageAddedToScale(int amount, bool playerIsAttacker)
        {
            MagnificusLifeManager life = MagnificusLifeManager.Instance;
            yield return life.ShowLifeLoss(!playerIsAttacker, amount);
            if (life.OpponentLife <= 0)
            {
                life.OpponentDamage = 5;
            }
            else if (life.PlayerLife <= 0)
            {
                life.PlayerDamage = 5;
            }
            // The code names no life for the resist: the plainest reading is half his 400.
            else if (!resisted && life.OpponentLife <= 200)
            {
                resisted = true;
                MagnificusGameFlowManager.Instance.StartCoroutine(MagnificusGameFlowManager.Instance.MagnificusResistSequence());
            }
        }

        public override IEnumerator GameEnd(bool playerWon)
        {
            MagnificusGameFlowManager.Instance.TriggerBattleEnd();
            yield break;
        }
    }
}
