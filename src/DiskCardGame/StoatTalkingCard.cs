/*
 * Chooses the Stoat's dialogue ids. In a special trailer build, the drawn, played, sacrificed,
 * negative-selection and card-remove triggers all play one trailer event instead. Otherwise the
 * drawn line walks a priority chain of story flags, and several branches mark their own flag as
 * complete. Reading OnDrawnDialogueId can therefore change saved state.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame;

public class StoatTalkingCard : PaperTalkingCard
{
	public override DialogueEvent.Speaker SpeakerType => DialogueEvent.Speaker.Stoat;

	protected override string OnPlayFromHandDialogueId
	{
		get
		{
			if (!ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				return "StoatPlayed";
			}
			return "StoatSpecialTrailer";
		}
	}

	protected override string OnAttackedDialogueId => "StoatAttacked";

	protected override string OnSacrificedDialogueId
	{
		get
		{
			if (!ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				return "StoatSacrifice";
			}
			return "StoatSpecialTrailer";
		}
	}

	protected override string OnSelectedForCardMergeDialogueId => "StoatHostChosen";

	protected override string OnBecomeSelectablePositiveDialogueId => "StoatSelectionChoicePositive";

	protected override string OnBecomeSelectableNegativeDialogueId
	{
		get
		{
			if (!ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				return "StoatSelectionChoiceNegative";
			}
			return "StoatSpecialTrailer";
		}
	}

	protected override string OnSelectedForDeckTrialDialogueId => "StoatDeckTrial";

	protected override string OnSelectedForCardRemoveDialogueId
	{
		get
		{
			if (!ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				return "StoatCardRemove";
			}
			return "StoatSpecialTrailer";
		}
	}

	protected override string OnDrawnFallbackDialogueId => "StoatDrawn";

	/// <summary>
	/// Only the Prospector boss has a special drawn line for this card.
	/// </summary>
	protected override Dictionary<Opponent.Type, string> OnDrawnSpecialOpponentDialogueIds => new Dictionary<Opponent.Type, string>
	{
		{
			Opponent.Type.ProspectorBoss,
			"StoatDrawnProspector"
		}
	};

	protected override string OnDrawnDialogueId
	{
		get
		{
			// Checked first, so trailer builds never touch the story flags below.
			if (ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				return "StoatSpecialTrailer";
			}
			// Each of the three intro steps marks itself complete. The first three draws play
			// Intro, Intro2 and Intro3 in that order.
			if (!StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction))
			{
				StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction);
				return "StoatIntro";
			}
			if (!StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction2))
			{
				StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction2);
				return "StoatIntro2";
			}
			if (!StoryEventsData.EventCompleted(StoryEvent.StoatIntroduction3))
			{
				StoryEventsData.SetEventCompleted(StoryEvent.StoatIntroduction3);
				return "StoatIntro3";
			}
			// Sets no flag, so the safe hint repeats on every draw between finishing the bones
			// tutorial and opening the safe.
			if (StoryEventsData.EventCompleted(StoryEvent.BonesTutorialCompleted) && !StoryEventsData.EventCompleted(StoryEvent.SafeOpened))
			{
				return "StoatSafeHint";
			}
			// Needs the Stinkbug's second intro to have played and the talking Wolf to be
			// undiscovered. It is flagged, so the instruction plays once.
			if (!StoryEventsData.EventCompleted(StoryEvent.TalkingWolfCardDiscovered) && StoryEventsData.EventCompleted(StoryEvent.StinkbugIntroduction2) && !StoryEventsData.EventCompleted(StoryEvent.StoatSaysFindWolf))
			{
				StoryEventsData.SetEventCompleted(StoryEvent.StoatSaysFindWolf);
				return "StoatFindWolfInstruction";
			}
			return OnDrawnFallbackDialogueId;
		}
	}
}
