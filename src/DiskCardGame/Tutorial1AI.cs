namespace DiskCardGame
{
    /// <summary>
    /// The opponent AI named by the first tutorial battle (Tutorial1BattleSequencer); it places cards as the default AI does.
    /// </summary>
    public class Tutorial1AI : AI
    {
    }
}
