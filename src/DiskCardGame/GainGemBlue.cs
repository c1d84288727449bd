namespace DiskCardGame
{
    /// <summary>
    /// Gives the player a blue gem while the card is on the player's side of the board.
    /// </summary>
    public class GainGemBlue : GainGem
    {
        public override Ability Ability => Ability.GainGemBlue;

        public override GemType Gem => GemType.Blue;
    }
}
