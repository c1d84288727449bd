/*
 * Switches this area between its before and after states, depending on whether either eastern boss
 * has been beaten. The NPC and dialogue node for the current state are shown and the other pair is
 * hidden. Until then the west exit is also disabled.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class BrokenBridgeAreaSequencer : HoloAreaSpecialSequencer
	{
		private bool EasternBossCleared
		{
			get
			{
				// True if either the Archivist or the Photographer story event is completed; one
				// of the two is enough.
				return StoryEventsData.EventCompleted(StoryEvent.ArchivistDefeated) || StoryEventsData.EventCompleted(StoryEvent.PhotographerDefeated);
			}
		}

		public override void OnAreaEntered()
		{
			this.preFixedDialogueNode.gameObject.SetActive(!this.EasternBossCleared);
			this.preFixedNPC.SetActive(!this.EasternBossCleared);
			this.postFixedDialogueNode.gameObject.SetActive(this.EasternBossCleared);
			this.postFixedNPC.SetActive(this.EasternBossCleared);
			// The west exit is force-disabled only while unfixed. When the boss is cleared nothing
			// here disables or re-enables it.
			if (!this.EasternBossCleared)
			{
				base.GetComponent<HoloMapArea>().ForceDisableDirectionNode(LookDirection.West);
			}
		}

		[SerializeField]
		private HoloMapDialogueNode preFixedDialogueNode;

		[SerializeField]
		private HoloMapDialogueNode postFixedDialogueNode;

		[SerializeField]
		private GameObject preFixedNPC;

		[SerializeField]
		private GameObject postFixedNPC;
	}
}
