/*
 * Picks which prefab to use for this object from completed story events. The component destroys
 * itself on Start, so live instances lose it once Start has run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class StoryEventAlternatePrefabs : MonoBehaviour
	{
		private void Start()
		{
			UnityEngine.Object.Destroy(this);
		}

		public GameObject GetAlternatePrefab()
		{
			// In the trailer build, the ProspectorBoss opponent gets the prefab at index 2 without
			// the list checks below; any other opponent gets the object itself.
			if (ScriptDefines.SPECIAL_TRAILER_BUILD)
			{
				if (Singleton<TurnManager>.Instance.Opponent != null && Singleton<TurnManager>.Instance.Opponent.OpponentType == Opponent.Type.ProspectorBoss)
				{
					return this.alternatePrefabs[2];
				}
				return base.gameObject;
			}
			else
			{
				// The two lists pair up by index and are used only when both are non-empty and of
				// equal length. The search runs from the end, so the last completed event wins;
				// with events [A, B] both completed, index 1 is returned. With no match, the
				// object itself is returned.
				if (this.storyEvents != null && this.alternatePrefabs != null && this.storyEvents.Count > 0 && this.storyEvents.Count == this.alternatePrefabs.Count)
				{
					for (int i = this.storyEvents.Count - 1; i >= 0; i--)
					{
						if (StoryEventsData.EventCompleted(this.storyEvents[i]))
						{
							return this.alternatePrefabs[i];
						}
					}
				}
				return base.gameObject;
			}
		}

		[SerializeField]
		private List<StoryEvent> storyEvents;

		[SerializeField]
		private List<GameObject> alternatePrefabs;
	}
}
