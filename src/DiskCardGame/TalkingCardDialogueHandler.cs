/*
 * Plays a dialogue event through one or more talking cards. Each line goes to the card whose
 * speaker type matches, and every card is flagged as in dialogue while the sequence runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class TalkingCardDialogueHandler : Singleton<TalkingCardDialogueHandler>
{
	private List<TalkingCard> currentSpeakers = new List<TalkingCard>();

	public List<TalkingCard> CurrentSpeakers => currentSpeakers;

	public IEnumerator DialogueSequence(string eventId, TalkingCard speaker)
	{
		yield return DialogueSequence(eventId, new List<TalkingCard> { speaker });
	}

	public IEnumerator DialogueSequence(string eventId, List<TalkingCard> speakers)
	{
		DialogueEvent dialogueEvent = DialogueDataUtil.Data.GetEvent(eventId);
		// An unknown event ID ends the sequence before any speaker is flagged.
		if (dialogueEvent == null)
		{
			yield break;
		}
		speakers.ForEach(delegate(TalkingCard x)
		{
			x.PlayingDialogue = true;
		});
		// The line set chosen is the event's repeat count minus one.
		int lineIndex = DialogueEventsData.GetEventRepeatCount(eventId) - 1;
		List<DialogueEvent.Line> lines = dialogueEvent.GetLines(lineIndex);
		if (lines != null && lines.Count > 0)
		{
			foreach (DialogueEvent.Line item in lines)
			{
				DialogueEvent.Speaker speakerType = dialogueEvent.speakers[item.speakerIndex];
				// If no card matches the line's speaker, the first card in the list speaks it, so
				// the list must not be empty.
				TalkingCard talkingCard = speakers.Find((TalkingCard x) => x.SpeakerType == speakerType);
				if (talkingCard == null)
				{
					talkingCard = speakers[0];
				}
				yield return talkingCard.PlayLine(item);
			}
			// The event is marked played only after all its lines finish and a 0.3 s pause; an
			// empty line set leaves it unmarked.
			yield return new WaitForSeconds(0.3f);
			DialogueEventsData.MarkEventPlayed(eventId);
		}
		speakers.ForEach(delegate(TalkingCard x)
		{
			x.PlayingDialogue = false;
		});
		currentSpeakers = new List<TalkingCard>();
	}
}
