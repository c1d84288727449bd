/*
 * Extends the 3D board so that initialisation also shows the wizard portrait slots, and each card
 * moved from the queue into a slot has its frame shown on that slot's portrait.
 */
using System.Collections;

namespace DiskCardGame
{
	public class MagnificusBoardManager : BoardManager3D
	{
		public override IEnumerator Initialize()
		{
			yield return base.Initialize();
			Singleton<WizardPortraitSlotManager>.Instance.SetSlotsShown(true, immediate: false);
		}

		protected override void MoveQueuedCardToSlot(PlayableCard card, CardSlot slot, float transitionDuration = 0.1f, bool doTween = true, bool setStartPosition = true)
		{
			base.MoveQueuedCardToSlot(card, slot, transitionDuration, doTween, setStartPosition);
			Singleton<WizardPortraitSlotManager>.Instance.GetPortraitSlotForCardSlot(slot).ShowQueueCardFrame(card);
		}
	}
}
