/*
 * Drives the button on a card for its activated ability. On each managed update it re-checks
 * whether the owning card may use the ability, and it swaps the button's enabled state and sprite
 * only when that answer changes. Pressing the button runs the card's activated-ability trigger for
 * the ability given to SetAbility.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class PixelActivatedAbilityButton : ManagedBehaviour
	{
		[SerializeField] private GenericUIButton button;
		[SerializeField] private SpriteRenderer iconRenderer;
		[SerializeField] private Sprite enabledSprite;
		[SerializeField] private Sprite disabledSprite;

		private PlayableCard playableCard;
		private Ability ability;

		private bool wasEnabled = false;

		private bool CanPress
		{
			get
			{
				// Pressing is allowed only in the player's main phase, with the card on the board,
				// no sacrifice or slot choice in progress, an empty trigger stack and the hammer
				// not active.
				return
					TurnManager.Instance != null &&
					playableCard != null &&
					playableCard.OnBoard &&
					!BoardManager.Instance.ChoosingSacrifices &&
					!BoardManager.Instance.ChoosingSlot &&
					TurnManager.Instance.IsPlayerMainPhase &&
					GlobalTriggerHandler.Instance.StackSize == 0 &&
					!(Singleton<HammerButton>.Instance != null && Singleton<HammerButton>.Instance.Active);
			}
		}

		private void Start()
		{
			playableCard = GetComponentInParent<PlayableCard>();
			button.CursorSelectEnded += (i) => OnButtonPressed();
		}

		public void SetAbility(Ability ability)
		{
			this.ability = ability;
			iconRenderer.sprite = AbilitiesUtil.GetInfo(ability).pixelIcon;
		}

		public override void ManagedUpdate()
		{
			bool enabled = CanPress;
			// Compares with the previous frame's result so that SetButtonEnabled runs only on a
			// change. Because wasEnabled starts false, a button that never becomes pressable is
			// never explicitly disabled here.
			if (enabled != wasEnabled)
				SetButtonEnabled(enabled);
			wasEnabled = enabled;
		}

		private void OnButtonPressed()
        {
			CustomCoroutine.Instance.StartCoroutine(playableCard.TriggerHandler.OnTrigger(Trigger.ActivatedAbility, ability));
        }

		private void SetButtonEnabled(bool buttonEnabled)
        {
			button.SetEnabled(buttonEnabled);
			button.GetComponent<SpriteRenderer>().sprite = buttonEnabled ? enabledSprite : disabledSprite;
        }
	}
}
