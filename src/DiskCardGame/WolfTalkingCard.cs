/*
 * Wolf talking card that supplies dialogue event IDs for card interactions. The draw dialogue
 * steps through a reunion line and film roll lines before falling back to the plain draw line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class WolfTalkingCard : PaperTalkingCard
{
	public override DialogueEvent.Speaker SpeakerType => DialogueEvent.Speaker.Wolf;

	protected override string OnPlayFromHandDialogueId => "WolfPlayed";

	protected override string OnAttackedDialogueId => "WolfAttacked";

	protected override string OnSacrificedDialogueId => "WolfSacrifice";

	protected override string OnSelectedForCardMergeDialogueId => "WolfHostChosen";

	protected override string OnBecomeSelectablePositiveDialogueId => "WolfSelectionChoicePositive";

	protected override string OnBecomeSelectableNegativeDialogueId => "WolfSelectionChoiceNegative";

	protected override string OnSelectedForDeckTrialDialogueId => "WolfDeckTrial";

	protected override string OnSelectedForCardRemoveDialogueId => "WolfCardRemove";

	protected override string OnDiscoveredInExplorationDialogueId => "WolfDiscovered";

	protected override string OnDrawnFallbackDialogueId => "WolfDrawn";

	/// <summary>
	/// A new empty dictionary on each access, so no opponent has special draw dialogue.
	/// </summary>
	protected override Dictionary<Opponent.Type, string> OnDrawnSpecialOpponentDialogueIds => new Dictionary<Opponent.Type, string>();

	protected override string OnDrawnDialogueId
	{
		get
		{
			// Reading this property has side effects. Before the reunion, it fires once when the
			// deck holds "Stoat_Talking" and otherwise falls back. After the reunion, it returns
			// the film roll reminder on every draw until the film roll is discovered, then the
			// mention line once, then the fallback.
			if (!StoryEventsData.EventCompleted(StoryEvent.StoatWolfReunited))
			{
				if (RunState.DeckList.Exists((CardInfo x) => x.name == "Stoat_Talking"))
				{
					StoryEventsData.SetEventCompleted(StoryEvent.StoatWolfReunited);
					return "StoatWolfReunite";
				}
			}
			else
			{
				if (!StoryEventsData.EventCompleted(StoryEvent.FilmRollDiscovered))
				{
					return "WolfFilmRollReminder";
				}
				if (!StoryEventsData.EventCompleted(StoryEvent.WolfMentionFilmRoll))
				{
					StoryEventsData.SetEventCompleted(StoryEvent.WolfMentionFilmRoll);
					return "WolfMentionFilmRoll";
				}
			}
			return OnDrawnFallbackDialogueId;
		}
	}
}
