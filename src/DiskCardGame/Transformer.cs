namespace DiskCardGame
{
    /// <summary>
    /// Helpers for the Transformer ability, which gives a card a beast form.
    /// </summary>
    public static class Transformer
    {
        /// <summary>
        /// The mod that puts the bot card's attack and health on the beast card, so the beast
        /// form fights with the stats of the card it came from.
        /// </summary>
        public static CardModificationInfo GetBeastModeStatsMod(CardInfo beastCard, CardInfo botCard)
        {
            return new CardModificationInfo(botCard.Attack - beastCard.Attack, botCard.Health - beastCard.Health);
        }
    }
}
