/*
 * An opponent queue slot that looks up the queued card aimed at the matching opponent board slot.
 * On hover it previews that card, plays its riffle sound, and expands the card only if the card
 * has abilities. On exit the card returns to queued display mode.
 */
using DiskCardGame;

namespace GBC;

public class PixelQueuedCardSlot : PixelCardSlot
{
	protected override void OnCursorEnter()
	{
		base.OnCursorEnter();
		PixelPlayableCard cardInSlot = GetCard();
		if (cardInSlot != null)
		{
			Singleton<CardPreviewPanel>.Instance.DisplayCard(cardInSlot.RenderInfo, cardInSlot);
			cardInSlot.Anim.PlayRiffleSound();
			// A card with no abilities stays in queued mode while hovered, and only cards with
			// abilities expand.
			cardInSlot.GetComponentInChildren<PixelCardDisplayer>().SetQueuedDisplayMode(cardInSlot.Info.Abilities.Count == 0);
		}
	}

	protected override void OnCursorExit()
	{
		base.OnCursorExit();
		PixelPlayableCard cardInSlot = GetCard();
		if (cardInSlot != null)
		{
			cardInSlot.GetComponentInChildren<PixelCardDisplayer>().SetQueuedDisplayMode(queued: true);
		}
	}

	private PixelPlayableCard GetCard()
	{
		// The position of this slot in OpponentQueueSlots picks the board slot at the same index,
		// and the queued card is matched by its QueuedSlot.
		CardSlot slot = Singleton<BoardManager>.Instance.OpponentSlotsCopy[Singleton<BoardManager>.Instance.OpponentQueueSlots.IndexOf(this)];
		if (Singleton<TurnManager>.Instance.Opponent != null && Singleton<TurnManager>.Instance.Opponent.Queue != null)
		{
			return Singleton<TurnManager>.Instance.Opponent.Queue.Find((PlayableCard x) => x.QueuedSlot == slot) as PixelPlayableCard;
		}
		// Returns null when there is no opponent or no queue, so the hover handlers then do
		// nothing.
		return null;
	}
}
