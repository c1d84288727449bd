namespace DiskCardGame
{
    /// <summary>
    /// The special sequencer of the final wizard duel, which the duel adds by name when it starts
    /// (MagnificusGameFlowManager.StartBattle).
    /// </summary>
    public class FinaleWizardBattleSequencer : SpecialBattleSequencer
    {
    }
}
