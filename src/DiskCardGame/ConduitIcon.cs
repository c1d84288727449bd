/*
 * Every frame, lights the left or right conduit indicator of a card on the board. A side lights
 * when the neighbouring slot lies in a conduit circuit or holds a card with a conduit ability.
 * Subclasses do the drawing in ShowActive.
 */
using UnityEngine;

namespace DiskCardGame;

public class ConduitIcon : ManagedBehaviour
{
	[SerializeField]
	private PlayableCard card;

	public override void ManagedUpdate()
	{
		// Both sides are reset every frame, so indicators go dark when neighbours change or the
		// card leaves the board.
		ShowActive(left: true, on: false);
		ShowActive(left: false, on: false);
		if (!(card != null) || !card.OnBoard)
		{
			return;
		}
		foreach (CardSlot adjacentSlot in Singleton<BoardManager>.Instance.GetAdjacentSlots(card.Slot))
		{
			if (adjacentSlot.WithinConduitCircuit || (adjacentSlot.Card != null && adjacentSlot.Card.HasConduitAbility()))
			{
				// Side is chosen by slot index: a lower index is the left neighbour and a higher
				// index is the right.
				if (adjacentSlot.Index < card.Slot.Index)
				{
					ShowActive(left: true, on: true);
				}
				else if (adjacentSlot.Index > card.Slot.Index)
				{
					ShowActive(left: false, on: true);
				}
			}
		}
	}

	protected virtual void ShowActive(bool left, bool on)
	{
	}
}
