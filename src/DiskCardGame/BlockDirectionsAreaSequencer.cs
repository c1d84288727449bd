/*
 * Keeps chosen look directions of a holo map area disabled until a story event is completed, and
 * lets subclasses react while the area is blocked. Each time the area is entered, the event is
 * checked again. Unblock marks the event done, moves the player back into the current area and
 * saves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class BlockDirectionsAreaSequencer : HoloAreaSpecialSequencer
	{
		protected bool UnblockEventCompleted
		{
			get
			{
				return StoryEventsData.EventCompleted(this.unblockStoryEvent);
			}
		}

		public void Unblock()
		{
			// The event is marked completed before the move, so any check of UnblockEventCompleted
			// during the re-entry sees the area as unblocked.
			StoryEventsData.SetEventCompleted(this.unblockStoryEvent, false, true);
			Singleton<HoloMapAreaManager>.Instance.MoveToAreaDirectly(Part3SaveData.Data.playerPos);
			SaveManager.SaveToFile(true);
		}

		public override void OnAreaEntered()
		{
			if (!this.UnblockEventCompleted)
			{
				foreach (LookDirection direction in this.blockedDirections)
				{
					base.GetComponent<HoloMapArea>().ForceDisableDirectionNode(direction);
				}
				this.OnAreaEnteredAndBlocked();
				return;
			}
			this.SetStopIconsShown(false);
		}

		protected void SetStopIconsShown(bool shown)
		{
			this.stopIcons.ForEach(delegate(GameObject x)
			{
				x.SetActive(shown);
			});
		}

		protected virtual void OnAreaEnteredAndBlocked()
		{
		}

		[SerializeField]
		protected StoryEvent unblockStoryEvent;

		[SerializeField]
		private List<GameObject> stopIcons = new List<GameObject>();

		[SerializeField]
		private List<LookDirection> blockedDirections = new List<LookDirection>();
	}
}
