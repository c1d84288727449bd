namespace DiskCardGame
{
    /// <summary>
    /// The opponent AI named by the second tutorial battle (Tutorial2BattleSequencer); it places cards as the default AI does.
    /// </summary>
    public class Tutorial2AI : AI
    {
    }
}
