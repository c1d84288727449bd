namespace DiskCardGame
{
    /// <summary>
    /// Gives the player an orange gem while the card is on the player's side of the board.
    /// </summary>
    public class GainGemOrange : GainGem
    {
        public override Ability Ability => Ability.GainGemOrange;

        public override GemType Gem => GemType.Orange;
    }
}
