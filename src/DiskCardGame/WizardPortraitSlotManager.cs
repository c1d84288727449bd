/*
 * Maps board card slots to their wizard portrait slots, searching the player or opponent list by
 * the slot's side, and fades the slot border renderers in or out. Start hides the borders
 * immediately. A lookup with no match returns null, as List.Find does.
 */
using System.Collections.Generic;

using UnityEngine;

using Pixelplacement;

namespace DiskCardGame
{
	public class WizardPortraitSlotManager : Singleton<WizardPortraitSlotManager>
	{
		public WizardBattlePortraitSlot GetPortraitSlotForCardSlot(CardSlot slot)
		{
			if (!slot.IsPlayerSlot)
			{
				return opponentSlots.Find((WizardBattlePortraitSlot x) => x.CardSlot == slot);
			}
			return playerSlots.Find((WizardBattlePortraitSlot x) => x.CardSlot == slot);
		}

		public void SetSlotsShown(bool shown, bool immediate = false)
		{
			// Fades the border alpha to 1 or 0 over one second, or at once when immediate is true.
			Tween.ShaderColorPropertyBlock(slotBorderRenderers, new MaterialPropertyBlock(), "_Color", shown ? Color.white : new Color(1f, 1f, 1f, 0f), immediate ? 0f : 1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, false);
		}

		private void Start()
		{
			SetSlotsShown(false, true);
		}

		[SerializeField]
		private List<WizardBattlePortraitSlot> playerSlots;

		[SerializeField]
		private List<WizardBattlePortraitSlot> opponentSlots;

		[SerializeField]
		private List<Renderer> slotBorderRenderers;
	}
}
