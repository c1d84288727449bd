/*
 * Tracks how many times each dialogue event has played, keeping one record per event id in a list
 * on the current save file's dialogue data. Every static method reaches that list through
 * SaveManager.SaveFile and finds records by a linear search on id, so lookups grow with the number
 * of recorded events.
 */
using System.Collections.Generic;

namespace DiskCardGame
{
	public class DialogueEventsData
	{
		public static bool EventIsPlayed(string eventId)
		{
			return DialogueEventsData.GetEventRepeatCount(eventId) > 0;
		}

		/// <summary>
		/// A record is only ever created here, on the first mark for an id, so later marks find it
		/// and just increment its count.
		/// </summary>
		public static void MarkEventPlayed(string eventId)
		{
			DialogueEventsData.EventSaveData eventSaveData = DialogueEventsData.FindEvent(eventId);
			if (eventSaveData == null)
			{
				eventSaveData = new DialogueEventsData.EventSaveData(eventId);
				SaveManager.SaveFile.dialogueData.eventData.Add(eventSaveData);
			}
			eventSaveData.repeatCount++;
		}

		public static int GetEventRepeatCount(string eventId)
		{
			DialogueEventsData.EventSaveData eventSaveData = DialogueEventsData.FindEvent(eventId);
			if (eventSaveData != null)
			{
				return eventSaveData.repeatCount;
			}
			return 0;
		}

		/// <summary>
		/// Keeps the record but sets its count to 0, so EventIsPlayed returns false again; an id
		/// with no record is left alone.
		/// </summary>
		public static void ResetEventRepeatCount(string eventId)
		{
			DialogueEventsData.EventSaveData eventSaveData = DialogueEventsData.FindEvent(eventId);
			if (eventSaveData != null)
			{
				eventSaveData.repeatCount = 0;
			}
		}

		private static DialogueEventsData.EventSaveData FindEvent(string eventId)
		{
			return SaveManager.SaveFile.dialogueData.eventData.Find((DialogueEventsData.EventSaveData x) => x.eventId == eventId);
		}

		public List<DialogueEventsData.EventSaveData> eventData = new List<DialogueEventsData.EventSaveData>();

		public class EventSaveData
		{
			public EventSaveData(string id)
			{
				this.eventId = id;
			}

			public string eventId;

			public int repeatCount;
		}
	}
}
