namespace DiskCardGame
{
	/// <summary>
	/// What a card choice node offers: Random is the default mix of cards, Cost and Tribe offer
	/// face-down cards of a cost or tribe, Deathcard offers death cards.
	/// </summary>
	public enum CardChoicesType
	{
		Random,
		Cost,
		Tribe,
		Deathcard
	}
}
