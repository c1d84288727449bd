/*
 * Implements a hammer tool: a UI button that lets the player pick one of their occupied slots and
 * deals 100 damage to the card there. ManagedUpdate enables the button only when no triggers are
 * on the stack, no slot choice is pending, it is the player's main phase and the game is not
 * ending. A press starts HammerSequence, which hides the button and runs BoardManager.ChooseTarget
 * over the player slots with occupied ones as valid targets. It then plays the hit effect and
 * restores the button and the Active flag.
 */
using System.Collections.Generic;
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class HammerButton : Singleton<HammerButton>
	{
		/// <summary>
		/// True for the whole of HammerSequence, from before target selection until any damage has
		/// resolved.
		/// </summary>
		public bool Active { get; private set; }

		private void Start()
		{
			this.button.OnButtonDown += delegate(GenericUIButton b)
			{
				this.OnButtonPressed();
			};
		}

		public override void ManagedUpdate()
		{
			this.button.SetEnabled(Singleton<GlobalTriggerHandler>.Instance.StackSize == 0 && !Singleton<PlayerHand>.Instance.ChoosingSlot && Singleton<TurnManager>.Instance.IsPlayerMainPhase && !Singleton<TurnManager>.Instance.GameEnding);
		}

		private void OnButtonPressed()
		{
			AudioController.Instance.PlaySound2D("crushBlip6", MixerGroup.GBCSFX, 0.75f, 0f, null, null, null, null, false);
			base.StartCoroutine(this.HammerSequence());
		}

		private IEnumerator HammerSequence()
		{
			PauseMenu.pausingDisabled = true;
			this.Active = true;
			// Waits for Select to be released, so the press that opened the hammer is not read as
			// a pick or a cancel inside ChooseTarget.
			yield return new WaitUntil(() => !InputButtons.GetButton(Button.Select));
			this.button.gameObject.SetActive(false);
			this.slotsFrame.SetActive(true);
			CardSlot target = null;
			List<CardSlot> validTargets = this.GetValidTargets();
			// Selection is cancelled by Menu, AltMenu, or Select pressed while the cursor is off a
			// valid slot; target then stays null and no damage is dealt.
			yield return Singleton<BoardManager>.Instance.ChooseTarget(Singleton<BoardManager>.Instance.PlayerSlotsCopy, validTargets,  delegate(CardSlot slot)
			{
				target = slot;
			}, null, null, 
				(() => InputButtons.GetButton(Button.Menu) 
				       || InputButtons.GetButton(Button.AltMenu) 
				       || (InputButtons.GetButton(Button.Select) && !CursorTargetIsValidSlot(validTargets))), 
				CursorType.Hammer);
			this.slotsFrame.SetActive(false);
			// Both checks are needed because a cancel leaves target null.
			if (target != null && target.Card != null)
			{
				AudioController.Instance.PlaySound2D("crunch_short#2", MixerGroup.GBCSFX, 0.75f, 0f, null, null, null, null, false);
				target.Card.Anim.StrongNegationEffect();
			}
			// Holds the hammer cursor for 0.2 seconds after the choice, whether or not a card was
			// hit.
			Singleton<InteractionCursor>.Instance.ForceCursorType(CursorType.Hammer);
			yield return new WaitForSeconds(0.2f);
			Singleton<InteractionCursor>.Instance.ClearForcedCursorType();
			// Pausing is re-enabled before the damage coroutine runs, so the pause menu can open
			// while the card takes damage.
			PauseMenu.pausingDisabled = false;
			if (target != null && target.Card != null)
			{
				yield return target.Card.TakeDamage(100, null);
			}
			this.button.gameObject.SetActive(true);
			this.Active = false;
			yield break;
		}

		private bool CursorTargetIsValidSlot(List<CardSlot> validSlots)
		{
			MainInputInteractable currentInteractable = Singleton<InteractionCursor>.Instance.CurrentInteractable;
			return currentInteractable != null && currentInteractable is CardSlot && validSlots.Contains(currentInteractable as CardSlot);
		}

		private List<CardSlot> GetValidTargets()
		{
			List<CardSlot> playerSlotsCopy = Singleton<BoardManager>.Instance.PlayerSlotsCopy;
			// Empty slots are removed from the PlayerSlotsCopy list, so only occupied player slots
			// can be chosen.
			playerSlotsCopy.RemoveAll((CardSlot x) => x.Card == null);
			return playerSlotsCopy;
		}

		[SerializeField]
		private GenericUIButton button;

		[SerializeField]
		private GameObject slotsFrame;
	}
}
