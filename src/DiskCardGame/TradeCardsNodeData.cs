namespace DiskCardGame
{
	/// <summary>
	/// A card choice where the taken card is paid for with a card from the deck.
	/// </summary>
	public class TradeCardsNodeData : CardChoicesNodeData
	{
	}
}
