/*
 * Chooses the Stinkbug's dialogue ids. The drawn line is a priority chain over story flags, and
 * several branches mark their own flag as complete when chosen. Because of that, reading
 * OnDrawnDialogueId changes saved story state, and reading it twice can give two different
 * answers.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame;

public class StinkbugTalkingCard : PaperTalkingCard
{
	public override DialogueEvent.Speaker SpeakerType => DialogueEvent.Speaker.Stinkbug;

	protected override string OnPlayFromHandDialogueId => "StinkbugPlayed";

	protected override string OnAttackedDialogueId => "StinkbugAttacked";

	protected override string OnSacrificedDialogueId => "StinkbugSacrifice";

	protected override string OnSelectedForCardMergeDialogueId => "StinkbugHostChosen";

	protected override string OnBecomeSelectablePositiveDialogueId => "StinkbugSelectionChoicePositive";

	protected override string OnBecomeSelectableNegativeDialogueId => "StinkbugSelectionChoiceNegative";

	protected override string OnSelectedForDeckTrialDialogueId => "StinkbugDeckTrial";

	protected override string OnSelectedForCardRemoveDialogueId => "StinkbugCardRemove";

	protected override string OnDiscoveredInExplorationDialogueId => "StinkbugDiscovered";

	protected override string OnDrawnFallbackDialogueId => "StinkbugDrawn";

	/// <summary>
	/// Only the Angler boss gets a special line. Any other boss falls through to OnDrawnDialogueId.
	/// </summary>
	protected override Dictionary<Opponent.Type, string> OnDrawnSpecialOpponentDialogueIds => new Dictionary<Opponent.Type, string>
	{
		{
			Opponent.Type.AnglerBoss,
			"StinkbugDrawnAngler"
		}
	};

	protected override string OnDrawnDialogueId
	{
		get
		{
			// While the Stinkbug has been discovered but not yet reunited, only the reunion can
			// play. If Stoat_Talking is not in the deck, the result is the fallback, and the
			// intro, hint and wolf lines below are skipped.
			if (StoryEventsData.EventCompleted(StoryEvent.StinkbugCardDiscovered) && !StoryEventsData.EventCompleted(StoryEvent.StinkbugStoatReunited))
			{
				if (RunState.DeckList.Exists((CardInfo x) => x.name == "Stoat_Talking"))
				{
					// Marking the flag here makes the reunion play once. It also sends later draws
					// into the else branch.
					StoryEventsData.SetEventCompleted(StoryEvent.StinkbugStoatReunited);
					return "StoatStinkbugReunite";
				}
			}
			else
			{
				if (!StoryEventsData.EventCompleted(StoryEvent.StinkbugIntroduction2))
				{
					// This is the first line the else branch reaches, and it plays on a single
					// draw.
					StoryEventsData.SetEventCompleted(StoryEvent.StinkbugIntroduction2);
					return "StinkbugIntro2";
				}
				// This hint sets no flag, so it repeats on every draw until any of the four
				// drawers has been opened.
				if (StoryEventsData.EventCompleted(StoryEvent.WardrobePanelOpened) && !StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer1Opened) && !StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer2Opened) && !StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer3Opened) && !StoryEventsData.EventCompleted(StoryEvent.WardrobeDrawer4Opened))
				{
					return "StinkbugWardrobeHint";
				}
				// Applies only in region tier 0, while a CagedWolf card is in the deck and the
				// cage is still intact. Like the wardrobe hint, it can repeat.
				if (StoryEventsData.EventCompleted(StoryEvent.CageCardDiscovered) && !StoryEventsData.EventCompleted(StoryEvent.WolfCageBroken) && RunState.CurrentRegionTier == 0 && RunState.DeckList.Exists((CardInfo x) => x.name == "CagedWolf"))
				{
					return "StinkbugCagedWolf";
				}
				if (StoryEventsData.EventCompleted(StoryEvent.StoatWolfReunited) && !StoryEventsData.EventCompleted(StoryEvent.StinkbugMentionedWolf))
				{
					// Flagged here, so the wolf remark plays only once after the Stoat and Wolf
					// reunite.
					StoryEventsData.SetEventCompleted(StoryEvent.StinkbugMentionedWolf);
					return "StinkbugAfterFoundWolf";
				}
			}
			// Reached when no story case matches.
			return OnDrawnFallbackDialogueId;
		}
	}
}
