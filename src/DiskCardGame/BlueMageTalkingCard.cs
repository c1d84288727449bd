/*
 * Picks which dialogue event the Blue Mage card plays for each trigger, and draws it with the SMG
 * weapon mesh. When the card is drawn, it uses a one-time line once the Scrybes story event is
 * complete, and otherwise uses the fallback.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame;

public class BlueMageTalkingCard : DiskTalkingCard
{
	private const string MET_SCRYBES_EVENTID = "TalkingBlueMageMetScrybes";

	protected override DiskCardWeapon WeaponType => DiskCardWeapon.SMG;

	public override DialogueEvent.Speaker SpeakerType => DialogueEvent.Speaker.AnglerTalkingCard;

	protected override string OnPlayFromHandDialogueId => "TalkingBlueMagePlayed";

	protected override string OnAttackedDialogueId => "TalkingBlueMageAttacked";

	protected override string OnBecomeSelectablePositiveDialogueId => "TalkingBlueMageSelectionChoiceEither";

	protected override string OnBecomeSelectableNegativeDialogueId => "TalkingBlueMageSelectionChoiceEither";

	protected override string OnDiscoveredInExplorationDialogueId => "TalkingBlueMageDiscovered";

	protected override string OnDrawnFallbackDialogueId => "TalkingBlueMageDrawn";

	/// <summary>
	/// A new dictionary is built on each read. When the card is drawn during a battle against one
	/// of these bosses, its line takes precedence over OnDrawnDialogueId.
	/// </summary>
	protected override Dictionary<Opponent.Type, string> OnDrawnSpecialOpponentDialogueIds => new Dictionary<Opponent.Type, string>
	{
		{
			Opponent.Type.DamageRace,
			"TalkingBlueMageDamageRace"
		},
		{
			Opponent.Type.TelegrapherBoss,
			"TalkingBlueMageTelegrapher"
		},
		{
			Opponent.Type.ArchivistBoss,
			"TalkingBlueMageArchivist"
		}
	};

	protected override string OnDrawnDialogueId
	{
		get
		{
			// The repeat count stays at 0 until this event has played, so the line comes up once.
			// After that, draws use the fallback.
			if (StoryEventsData.EventCompleted(StoryEvent.Part3MetScrybes) && DialogueEventsData.GetEventRepeatCount("TalkingBlueMageMetScrybes") == 0)
			{
				return "TalkingBlueMageMetScrybes";
			}
			return OnDrawnFallbackDialogueId;
		}
	}
}
