namespace DiskCardGame
{
    /// <summary>
    /// The opponent AI named by the prospector boss (ProspectorBattleSequencer); it places cards as the default AI does.
    /// </summary>
    public class ProspectorAI : AI
    {
    }
}
