/*
 * Plays one dialogue event as a coroutine, line by line through the shared TextBox. It refuses to
 * start while Playing is set. The line set is chosen from the event's repeat count, and the event
 * is marked played only after the box hides. An unknown id simply clears Playing again.
 */
using DiskCardGame;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace GBC
{
	public class DialogueHandler : Singleton<DialogueHandler>
	{
		public bool Playing { get; private set; }

		public IEnumerator PlayDialogueEvent(string eventId, TextBox.Style style, DialogueSpeaker speaker, string[] variableStrings = null, TextBox.ScreenPosition screenPosition = TextBox.ScreenPosition.OppositeOfPlayer, bool adjustAudioVolume = true)
		{
			// A second request made while another event is playing ends at once without showing
			// anything.
			if (!this.Playing)
			{
				this.Playing = true;
				DialogueEvent @event = DialogueDataUtil.Data.GetEvent(eventId);
				if (@event != null)
				{
					if (speaker != null)
					{
						Singleton<TextBox>.Instance.EnterSpeaker(speaker);
						speaker.PlayIntroSound();
					}
					// The line set index is the stored repeat count minus one.
					int index = DialogueEventsData.GetEventRepeatCount(eventId) - 1;
					List<DialogueEvent.Line> lines = @event.GetLines(index);
					for (int i = 0; i < lines.Count; i++)
					{
						bool lineFirstIndex = i == 0;
						// The first line waits 0.25 s and is flagged as first; later lines wait
						// 0.1 s.
						float pause = lineFirstIndex ? 0.25f : 0.1f;
						yield return Singleton<TextBox>.Instance.ShowUntilInput(lines[i].text, style, speaker, screenPosition, pause, false, lineFirstIndex, null, adjustAudioVolume, lines[i].emotion);
					}
					Singleton<TextBox>.Instance.ExitSpeaker(speaker);
					Singleton<TextBox>.Instance.Shake(1f);
					yield return new WaitForSeconds(0.2f);
					Singleton<TextBox>.Instance.Hide();
					DialogueEventsData.MarkEventPlayed(eventId);
				}
				this.Playing = false;
			}
			yield break;
		}
	}
}
