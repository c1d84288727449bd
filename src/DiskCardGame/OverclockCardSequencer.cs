/*
 * Runs the overclock event: the player picks a deck card and confirms on P03's screen. The card
 * then gets PermaDeath plus one attack in Part3SaveData's deck, everything is cleared away, and
 * play returns to the map. OverclockCard is the main coroutine and waits on selectionConfirmed.
 * OnSlotSelected, OnSelectionEnded and the screen handlers form a loop around the deck slot, which
 * can repeat until OnSelectScreen sets that flag. LightningSequence and the coil glow are the
 * effects played once the choice is confirmed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame
{
	public class OverclockCardSequencer : CardChoicesSequencer
	{
		public IEnumerator OverclockCard()
		{
			// Reset on every run, since it stays true after the previous event finishes.
			this.selectionConfirmed = false;
			this.leftCoil.gameObject.SetActive(false);
			this.rightCoil.gameObject.SetActive(false);
			this.selectionSlot.Disable();
			this.selectionSlot.SetShown(false, true);
			Singleton<TableRuleBook>.Instance.SetOnBoard(true, false);
			Singleton<ViewManager>.Instance.Controller.SwitchToControlMode(ViewController.ControlMode.CardMerging, false);
			Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Locked;
			yield return new WaitForSeconds(0.3f);
			// The visible pile gets one card per card in the current deck.
			yield return this.deckPile.SpawnCards(SaveManager.SaveFile.CurrentDeck.Cards.Count, 0.5f);
			this.leftCoil.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			this.rightCoil.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.25f);
			AudioController.Instance.PlaySound3D("slot_platform_raise", MixerGroup.TableObjectsSFX, this.cardTableAnim.transform.position, 1f, 0f, null, null, null, null, false);
			this.cardTableAnim.Play("enter", 0, 0f);
			yield return new WaitForSeconds(0.5f);
			this.selectionSlot.RevealAndEnable();
			this.selectionSlot.ClearDelegates();
			this.selectionSlot.CursorSelectStarted += new Action<MainInputInteractable>(this.OnSlotSelected);
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3OverclockCard))
			{
				yield return new WaitForSeconds(0.25f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialOverclock1", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				yield return new WaitForSeconds(0.1f);
			}
			// The gamepad grid turns on only after the tutorial; OnSlotSelected turns it off while
			// the deck picker is open, and OnSelectionEnded turns it back on.
			this.gamepadGrid.enabled = true;
			// Set only by OnSelectScreen, which the P03 screen handlers reach after a card is in
			// the slot.
			yield return new WaitUntil(() => this.selectionConfirmed);
			Singleton<RuleBookController>.Instance.SetShown(false, true);
			this.selectionSlot.Card.SetInteractionEnabled(false);
			Singleton<TableRuleBook>.Instance.SetOnBoard(false, false);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			yield return new WaitForSeconds(0.25f);
			yield return this.LightningSequence();
			// Same modification as the preview built in OnCursorEnterScreen; keep the two in step
			// so the preview matches what is applied.
			CardModificationInfo deathModInfo = new CardModificationInfo(Ability.PermaDeath);
			deathModInfo.attackAdjustment = 1;
			// Writes the change to the saved deck.
			Part3SaveData.Data.deck.ModifyCard(this.selectionSlot.Card.Info, deathModInfo);
			// Re-sets and re-renders the slot's card after the deck change, then marks it
			// overclocked.
			this.selectionSlot.Card.SetInfo(this.selectionSlot.Card.Info);
			this.selectionSlot.Card.RenderCard();
			this.selectionSlot.Card.Anim.SetOverclocked(true);
			this.selectionSlot.Card.SetInteractionEnabled(false);
			yield return new WaitForSeconds(1.5f);
			// Checked before SetMechanicLearned below, so only the first completed overclock plays
			// both tutorial lines.
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.Part3OverclockCard))
			{
				Singleton<ViewManager>.Instance.SwitchToView(View.CardMergeSlots, false, true);
				yield return new WaitForSeconds(0.5f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("TutorialOverclock2", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			}
			ProgressionData.SetMechanicLearned(MechanicsConcept.Part3OverclockCard);
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
			// The card flies off, the coils play their exits 0.1 s apart, and then coils and slot
			// are hidden and the slot's card destroyed.
			this.selectionSlot.FlyOffCard();
			yield return new WaitForSeconds(0.1f);
			this.leftCoil.Play("exit", 0, 0f);
			yield return new WaitForSeconds(0.1f);
			this.rightCoil.Play("exit", 0, 0f);
			yield return new WaitForSeconds(0.25f);
			this.leftCoil.gameObject.SetActive(false);
			this.rightCoil.gameObject.SetActive(false);
			this.selectionSlot.SetShown(false, false);
			this.selectionSlot.DestroyCard();
			this.cardTableAnim.Play("exit", 0, 0f);
			AudioController.Instance.PlaySound3D("slot_platform_lower", MixerGroup.TableObjectsSFX, this.cardTableAnim.transform.position, 1f, 0f, null, null, null, null, false);
			yield return this.deckPile.DestroyCards(0.5f);
			yield return new WaitForSeconds(0.1f);
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		/// <summary>
		/// Opens the deck picker with GetValidCards' list. While it is open, the coils stop glowing
		/// and the slot and gamepad grid are disabled. The picker's completion callback starts
		/// OnSelectionEnded.
		/// </summary>
		private void OnSlotSelected(MainInputInteractable slot)
		{
			this.SetCoilsGlowing(false);
			this.gamepadGrid.enabled = false;
			this.selectionSlot.SetEnabled(false);
			this.selectionSlot.ShowState(HighlightedInteractable.State.NonInteractable, false, 0.15f);
			(slot as SelectCardFromDeckSlot).SelectFromCards(this.GetValidCards(), delegate()
			{
				base.StartCoroutine(this.OnSelectionEnded());
			}, false);
		}

		private IEnumerator OnSelectionEnded()
		{
			this.gamepadGrid.enabled = true;
			this.selectionSlot.SetShown(true, false);
			this.selectionSlot.ShowState(HighlightedInteractable.State.Interactable, false, 0.15f);
			this.selectionSlot.SetEnabled(true);
			Singleton<ViewManager>.Instance.SwitchToView(View.CardMergeSlots, false, true);
			// If the picker closed with no card in the slot, only the slot is re-enabled, and the
			// player can click it again.
			if (this.selectionSlot.Card != null)
			{
				this.SetCoilsGlowing(true);
				this.selectionSlot.SetEnabled(false);
				yield return new WaitForSeconds(0.5f);
				Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, false);
				yield return new WaitForSeconds(0.25f);
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.OverclockIcon, true, true);
				Singleton<P03ScreenInteractables>.Instance.AssignFaceMainInteractable(CursorType.Point, new Action<MainInputInteractable>(this.OnCursorEnterScreen), new Action<MainInputInteractable>(this.OnCursorExitScreen), new Action<MainInputInteractable>(this.OnSelectScreen), null);
				Singleton<P03ScreenInteractables>.Instance.AssignFaceAltInteractable(CursorType.Inspect, new Action<AlternateInputInteractable>(this.OnAltSelectScreen), null);
				// Ends when the player confirms on the screen or presses LookDown; the face
				// interactables are cleared either way.
				yield return new WaitUntil(() => InputButtons.GetButton(Button.LookDown) || this.selectionConfirmed);
				Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Thinking, true, true);
				// LookDown without a confirm reopens the picker so the card can be swapped; this
				// can repeat until a confirm.
				if (!this.selectionConfirmed)
				{
					this.OnSlotSelected(this.selectionSlot);
				}
			}
			yield break;
		}

		private void OnCursorEnterScreen(MainInputInteractable screen)
		{
			// Hovering the screen previews the slot's card with the pending modification; leaving
			// restores the overclock icon.
			P03AddModFace addModFace = P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.AddMod, false, true).GetComponent<P03AddModFace>();
			CardModificationInfo mod = new CardModificationInfo(Ability.PermaDeath);
			mod.attackAdjustment = 1;
			addModFace.DisplayCardWithMod(this.selectionSlot.Card.Info, mod);
		}

		private void OnCursorExitScreen(MainInputInteractable screen)
		{
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.OverclockIcon, false, true);
		}

		private void OnSelectScreen(MainInputInteractable screen)
		{
			this.selectionConfirmed = true;
		}

		private void OnAltSelectScreen(AlternateInputInteractable screen)
		{
			// Opens the PermaDeath rule book page, passing the book's current Shown state as the
			// third argument.
			Singleton<RuleBookController>.Instance.OpenToAbilityPage(Ability.PermaDeath.ToString(), null, Singleton<RuleBookController>.Instance.Shown);
		}

		private List<CardInfo> GetValidCards()
		{
			// Copies the deck list, so RemoveAll leaves the saved deck's list untouched.
			List<CardInfo> cards = new List<CardInfo>(SaveManager.SaveFile.CurrentDeck.Cards);
			// Excludes cards that already have PermaDeath and cards with four or more abilities: a
			// card with 3 abilities stays eligible, one with 4 does not.
			cards.RemoveAll((CardInfo x) => x.HasAbility(Ability.PermaDeath) || x.Abilities.Count >= 4);
			return cards;
		}

		/// <summary>
		/// After a one-second charge, bolts alternate left then right three times, at 0.1 s, 0.2 s
		/// and 0.25 s steps, then both fire together. The screen then flashes bright blue at full
		/// alpha with a table thump. Finally the bolts and coil glow switch off and the screen tint
		/// is turned down.
		/// </summary>
		private IEnumerator LightningSequence()
		{
			AudioController.Instance.PlaySound2D("teslacoil_charge", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(1f);
			this.leftLightning.SetActive(true);
			this.rightLightning.SetActive(false);
			this.PlaySparkSound(true);
			yield return new WaitForSeconds(0.1f);
			this.leftLightning.SetActive(false);
			this.rightLightning.SetActive(true);
			this.PlaySparkSound(false);
			yield return new WaitForSeconds(0.1f);
			this.rightLightning.SetActive(false);
			yield return new WaitForSeconds(1f);
			this.leftLightning.SetActive(true);
			this.rightLightning.SetActive(false);
			this.PlaySparkSound(true);
			yield return new WaitForSeconds(0.2f);
			this.leftLightning.SetActive(false);
			this.rightLightning.SetActive(true);
			this.PlaySparkSound(false);
			yield return new WaitForSeconds(0.2f);
			this.rightLightning.SetActive(false);
			yield return new WaitForSeconds(0.5f);
			this.leftLightning.SetActive(true);
			this.rightLightning.SetActive(false);
			this.PlaySparkSound(true);
			yield return new WaitForSeconds(0.25f);
			this.leftLightning.SetActive(false);
			this.rightLightning.SetActive(true);
			this.PlaySparkSound(true);
			yield return new WaitForSeconds(0.25f);
			this.rightLightning.SetActive(false);
			yield return new WaitForSeconds(0.3f);
			this.rightLightning.SetActive(true);
			this.leftLightning.SetActive(true);
			this.PlaySparkSound(true);
			this.PlaySparkSound(false);
			yield return new WaitForSeconds(0.3f);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetColor(GameColors.Instance.brightBlue);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetAlpha(1f);
			Singleton<TableVisualEffectsManager>.Instance.ThumpTable(0.2f);
			AudioController.Instance.PlaySound2D("teslacoil_overload", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			yield return new WaitForSeconds(0.05f);
			this.rightLightning.SetActive(false);
			this.leftLightning.SetActive(false);
			this.SetCoilsGlowing(false);
			Singleton<UIManager>.Instance.Effects.GetEffect<ScreenColorEffect>().SetIntensity(0f, 2f);
			yield break;
		}

		private void PlaySparkSound(bool left)
		{
			// Plays at the chosen coil head's position with a small pitch variation, so repeated
			// sparks differ slightly.
			AudioController.Instance.PlaySound3D("teslacoil_spark", MixerGroup.TableObjectsSFX, (!left) ? this.rightCoilHead.transform.position : this.leftCoilHead.transform.position, 1f, 0f, new AudioParams.Pitch(AudioParams.Pitch.Variation.Small), null, null, null, false);
		}

		private void SetCoilsGlowing(bool glowing)
		{
			// The emission keyword is only enabled when turning on; switching off tweens the
			// emission colour to black over 0.1 s and leaves the keyword on.
			if (glowing)
			{
				this.leftCoilHead.material.EnableKeyword("_EMISSION");
				this.rightCoilHead.material.EnableKeyword("_EMISSION");
			}
			Color emissionColor = glowing ? GameColors.Instance.blue : Color.black;
			Tween.ShaderColor(this.leftCoilHead.material, "_EmissionColor", emissionColor, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.ShaderColor(this.rightCoilHead.material, "_EmissionColor", emissionColor, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
		}

		[SerializeField]
		private Animator cardTableAnim;

		[SerializeField]
		private SelectCardFromDeckSlot selectionSlot;

		[SerializeField]
		private Animator leftCoil;

		[SerializeField]
		private Animator rightCoil;

		[SerializeField]
		private Renderer leftCoilHead;

		[SerializeField]
		private Renderer rightCoilHead;

		[SerializeField]
		private GameObject leftLightning;

		[SerializeField]
		private GameObject rightLightning;

		/// <summary>
		/// Set true only by OnSelectScreen; OverclockCard waits on it, and OnSelectionEnded uses it
		/// to tell a confirm from LookDown.
		/// </summary>
		private bool selectionConfirmed;
	}
}
