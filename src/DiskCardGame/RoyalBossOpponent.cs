namespace DiskCardGame
{
    /// <summary>
    /// A two-life boss of the undead finale, drawing its blueprints from the finale folder.
    /// </summary>
    public class RoyalBossOpponent : FinaleGrimoraOpponent
    {
        public override int StartingLives => 2;
    }
}
