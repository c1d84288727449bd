/*
 * Condition that holds once the configured story event is completed; the flag is also exposed
 * read-only.
 */
using DiskCardGame;
using UnityEngine;

namespace DiskCardGame
{
	public class ActiveIfStoryFlag : ActiveIfCondition
	{
		[SerializeField]
		private StoryEvent storyFlag;

		public StoryEvent StoryFlag => storyFlag;

		protected override bool ConditionIsMet()
		{
			return StoryEventsData.EventCompleted(storyFlag);
		}
	}
}
