namespace DiskCardGame
{
    /// <summary>
    /// Gives the player a green gem while the card is on the player's side of the board.
    /// </summary>
    public class GainGemGreen : GainGem
    {
        public override Ability Ability => Ability.GainGemGreen;

        public override GemType Gem => GemType.Green;
    }
}
