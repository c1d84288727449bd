/*
 * Holds one story-event test that is met when the event's completion state equals
 * metIfEventCompleted, so setting that flag to false makes the condition require the event to be
 * incomplete.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	[Serializable]
	public class StoryEventCondition
	{
		public bool IsMet()
		{
			return this.metIfEventCompleted == StoryEventsData.EventCompleted(this.storyEvent);
		}

		public bool metIfEventCompleted;

		public StoryEvent storyEvent;
	}
}
