/*
 * Discoverable object whose unlock adds its listed cards to the saved current deck and records its
 * rigged draws by card name in the save file.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

public class DiscoverableCardInteractable : DiscoverableObjectInteractable
{
	[SerializeField]
	private List<CardInfo> cardsToUnlock = new List<CardInfo>();

	[SerializeField]
	private List<CardInfo> rigDraws = new List<CardInfo>();

	[HeaderAttribute("Unlock Cards")]
	[SerializeField]
	private bool requireStoryEventToAddToDeck;

	[ShowIf("requireStoryEventToAddToDeck", true)]
	[SerializeField]
	private StoryEvent requiredStoryEvent;

	protected SelectableCard Card => GetComponentInChildren<SelectableCard>();

	protected override void UnlockObject()
	{
		// When requireStoryEventToAddToDeck is false, the event check is skipped. When it is true
		// and the event is not completed, nothing is added, but the discovery sequence still
		// plays.
		if (!requireStoryEventToAddToDeck || StoryEventsData.EventCompleted(requiredStoryEvent))
		{
			foreach (CardInfo card in cardsToUnlock)
			{
				SaveManager.SaveFile.CurrentDeck.AddCard(card);
			}
			foreach (CardInfo riggedCard in rigDraws)
			{
				SaveManager.SaveFile.RiggedDraws.Add(riggedCard.name);
			}
		}
	}
}
