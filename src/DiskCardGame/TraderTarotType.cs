namespace DiskCardGame
{
	/// <summary>
	/// The kinds of tarot card the Part 3 save records as collected. The save only keeps the list;
	/// no kind is named by the code yet.
	/// </summary>
	public enum TraderTarotType
	{
	}
}
