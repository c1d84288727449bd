/*
 * A spawning conduit that creates gem vessels and prefers a colour the owner doesn't yet have on
 * the board.
 */
using System.Collections.Generic;

namespace DiskCardGame;

public class ConduitSpawnGems : ConduitSpawn
{
	private readonly List<string> POSSIBLE_CARDS = new List<string> { "EmptyVessel_GreenGem", "EmptyVessel_OrangeGem", "EmptyVessel_BlueGem" };

	public override Ability Ability => Ability.ConduitSpawnGems;

	protected override string GetSpawnCardId()
	{
		List<CardSlot> ownerSlots = (base.Card.OpponentCard ? Singleton<BoardManager>.Instance.OpponentSlotsCopy : Singleton<BoardManager>.Instance.PlayerSlotsCopy);
		List<string> missingGems = new List<string>(POSSIBLE_CARDS);
		foreach (string id in POSSIBLE_CARDS)
		{
			if (ownerSlots.Exists((CardSlot x) => x.Card != null && x.Card.Info.name == id))
			{
				missingGems.Remove(id);
			}
		}
		// With green and blue vessels on the owner's side, only orange is missing, so orange is
		// returned. With all three present, any of the three is picked by the seeded random.
		if (missingGems.Count == 0)
		{
			return POSSIBLE_CARDS[SeededRandom.Range(0, POSSIBLE_CARDS.Count, GetRandomSeed())];
		}
		return missingGems[SeededRandom.Range(0, missingGems.Count, GetRandomSeed())];
	}
}
