/*
 * Each frame decides whether the trapper appears as a battle or a shop. The battle volume shows
 * while GBCTrapperPhoto is completed and the battle is not won; otherwise the shop shows, and it
 * switches to defeatedShopkeepDialogueId once the battle is won.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class TrapperTraderNPC : ManagedBehaviour
	{
		[SerializeField] private string defeatedShopkeepDialogueId;
		[SerializeField] private ShopNPC shopVolume;
		[SerializeField] private CardBattleNPC battleVolume;

		public override void ManagedUpdate()
		{
			if (StoryEventsData.EventCompleted(StoryEvent.GBCTrapperPhoto) && !battleVolume.Defeated)
			{
				battleVolume.gameObject.SetActive(true);
				shopVolume.gameObject.SetActive(false);
				return;
			}

			// The shop is not swapped in while the battle is still running a sequence, so a defeat
			// sequence finishes before the battle volume is hidden.
			if (!battleVolume.RunningSequence)
			{
				battleVolume.gameObject.SetActive(false);
				shopVolume.gameObject.SetActive(true);
			}

			if (battleVolume.Defeated)
			{
				shopVolume.ChangeDialogueId(defeatedShopkeepDialogueId);
			}
		}
	}
}
