/*
 * Runs a full card-modification sequence as one coroutine, leaving the choice of valid cards, the
 * mod choices, their display and several hooks to subclasses. First the drive enters, the deck
 * pile spawns and dialogue plays. If no card is valid, an angry line is shown and the sequence
 * skips straight to the exit. Otherwise the coroutine loops until a mod is picked: the player
 * picks a card, it is inserted into the drive, and the P03 face shows the choices. Arrows cycle
 * the choices, and looking down backs out, which ejects and destroys that card before the loop
 * asks again. Screen callbacks write selectedMod and currentModIndex, and the coroutine reads
 * them. The chosen mod is then saved to the deck and the card is shown before the drive exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public abstract class DiskDriveModSequencer : ManagedBehaviour
	{
		/// <summary>
		/// Called once before the loop and again on every pass. An empty result skips selection
		/// entirely.
		/// </summary>
		protected abstract List<CardInfo> GetValidCardsFromDeck();

		/// <summary>
		/// Must fill currentValidModChoices, which every later index into the choices relies on.
		/// </summary>
		protected abstract void UpdateModChoices(CardInfo selectedCard);

		protected abstract void DisplayMod(CardModificationInfo mod, bool fromCursorExit = false);

		public IEnumerator ModifyCardSequence()
		{
			this.diskDrive.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.1f);
			yield return this.EnterDiskDrive();
			yield return new WaitForSeconds(0.1f);
			Singleton<TableRuleBook>.Instance.SetOnBoard(true);
			// The pile spawns one card per card in the deck, 0.15 s apart.
			yield return this.deckPile.SpawnCards(Part3SaveData.Data.deck.Cards.Count, 0.15f);
			yield return this.PreSelectionDialogueSequence();
			List<CardInfo> cardsFromDeck = this.GetValidCardsFromDeck();
			if (cardsFromDeck.Count == 0)
			{
				yield return new WaitForSeconds(0.75f);
				// English gets a full sentence, and every other language gets only the symbols.
				if (Localization.CurrentLanguage == Language.English)
				{
					yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("[c:bR]What?[c:] You have no valid choices at all?", -2.5f, 0.5f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				}
				else
				{
					yield return Singleton<TextDisplayer>.Instance.ShowUntilInput("[c:bR]!?![c:]", -2.5f, 0.5f, Emotion.Anger, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null, true);
				}
			}
			else
			{
				this.modChoices = null;
				// selectedMod is cleared so the loop runs at least once and does not reuse a
				// choice from a previous run.
				this.selectedMod = null;
				// This keeps the thinking dialogue to the first pass, even when the player backs
				// out and picks again.
				bool playedThinkingDialogue = false;
				while (this.selectedMod == null)
				{
					Singleton<ViewManager>.Instance.SwitchToView(View.Choices, false, true);
					cardsFromDeck = this.GetValidCardsFromDeck();
					// The callback stores the picked card, and the coroutine resumes only after a
					// card has been selected.
					yield return this.cardArray.SelectCardFrom(cardsFromDeck, this.deckPile, delegate(SelectableCard c)
					{
						this.selectedCard = c;
					}, null, true);
					this.selectedCard.SetInteractionEnabled(false);
					Tween.Position(this.selectedCard.transform, this.selectedCardPositionMarker.position, 0.2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
					Tween.Rotation(this.selectedCard.transform, new Vector3(90f, 90f, 90f), 0.2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
					Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
					// Each newly inserted card starts browsing at the first choice.
					this.currentModIndex = 0;
					this.UpdateModChoices(this.selectedCard.Info);
					P03AnimationController.Instance.PlugInInputCable(this.diskDrive.transform, delegate()
					{
						this.diskDrive.JostlePlugged();
						P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Thinking, true, true);
					});
					yield return new WaitForSeconds(0.7f);
					((DiskCardAnimationController)this.selectedCard.Anim).Contract();
					yield return new WaitForSeconds(0.15f);
					yield return new WaitForSeconds(0.2f);
					yield return this.diskDrive.InsertCard(this.selectedCard, new Vector3(90f, 90f, 90f), true, false, 1f);
					if (!playedThinkingDialogue)
					{
						yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GainAbilityThinking", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
						playedThinkingDialogue = true;
					}
					Singleton<ViewManager>.Instance.SwitchToView(View.P03Face, false, false);
					yield return new WaitForSeconds(0.2f);
					// With no choices, selectedMod stays null, so the card is ejected below and
					// the player picks again.
					if (this.currentValidModChoices.Count <= 0)
					{
						yield return new WaitForSeconds(0.2f);
					}
					else
					{
						this.OnStartModSelection();
						this.DisplayMod(this.currentValidModChoices[this.currentModIndex], false);
						yield return new WaitForSeconds(0.15f);
						Singleton<P03ScreenInteractables>.Instance.AssignFaceMainInteractable(CursorType.Point, new Action<MainInputInteractable>(this.OnCursorEnterScreen), new Action<MainInputInteractable>(this.OnCursorExitScreen), new Action<MainInputInteractable>(this.OnSelectScreen), null);
						// Arrows only appear when there is more than one choice to cycle through.
						if (this.currentValidModChoices.Count > 1)
						{
							Singleton<P03ScreenInteractables>.Instance.ShowArrowButtons(new Action(this.OnPressLeft), new Action(this.OnPressRight));
						}
						// The wait ends when OnSelectScreen sets selectedMod or when the player
						// presses LookDown to back out.
						yield return new WaitWhile(() => this.selectedMod == null && !InputButtons.GetButton(Button.LookDown));
						this.OnEndModSelection();
					}
					P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Thinking, true, true);
					Singleton<P03ScreenInteractables>.Instance.HideArrowButtons();
					Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
					Singleton<TextDisplayer>.Instance.Clear();
					P03AnimationController.Instance.UnplugInputCable(delegate()
					{
						this.diskDrive.JostleUnplugged();
						P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
					});
					// If the player backed out, the card is ejected, slid 4 units back over 0.25 s
					// and destroyed. selectedCard is cleared, and the loop asks for another card.
					if (this.selectedMod == null)
					{
						Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, true);
						yield return this.diskDrive.EjectCard(this.selectedCard, true, 1f);
						SelectableCard ejectedCard = this.selectedCard;
						Tween.Position(this.selectedCard.transform, this.selectedCard.transform.position + Vector3.back * 4f, 0.25f, 0f, Tween.EaseOut, Tween.LoopType.None, null, delegate()
						{
							UnityEngine.Object.Destroy(ejectedCard.gameObject);
						}, true);
						this.selectedCard = null;
						yield return new WaitForSeconds(0.1f);
					}
				}
				// The mod is saved to the deck data first, and the on-screen card is then
				// refreshed from its Info.
				Part3SaveData.Data.deck.ModifyCard(this.selectedCard.Info, this.selectedMod);
				this.selectedCard.SetInfo(this.selectedCard.Info);
				this.selectedCard.RenderCard();
				this.selectedCard.SetInteractionEnabled(false);
				Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
				// The rule book is closed if it is open, for example after a subclass's alternate
				// input opened it during selection.
				if (Singleton<RuleBookController>.Instance.Shown)
				{
					Singleton<RuleBookController>.Instance.SetShown(false, true);
				}
				yield return new WaitForSeconds(0.5f);
				yield return this.PreEjectSequence();
				yield return this.diskDrive.EjectCard(this.selectedCard, true, 1f);
				Tween.Position(this.selectedCard.transform, this.selectedCardExamineMarker.position, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				Tween.Rotation(this.selectedCard.transform, this.selectedCardExamineMarker.rotation, 0.1f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
				((DiskCardAnimationController)this.selectedCard.Anim).Expand(false);
				yield return new WaitForSeconds(0.25f);
				yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(this.GetCompletedDialogueId(this.selectedCard.Info), TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
				this.selectedCard.ExitBoard(0.25f, Vector3.zero);
			}
			yield return new WaitForSeconds(0.1f);
			yield return this.ExitDiskDrive();
			yield return this.deckPile.DestroyCards(0.5f);
			yield return new WaitForSeconds(0.1f);
			// The null check lets the sequence finish without a GameFlowManager. Without one, no
			// map transition happens.
			if (Singleton<GameFlowManager>.Instance != null)
			{
				Singleton<GameFlowManager>.Instance.TransitionToGameState(GameState.Map, null);
			}
			yield break;
		}

		protected virtual void OnStartModSelection()
		{
		}

		protected virtual void OnEndModSelection()
		{
		}

		protected virtual void ShowDetailsOnScreen()
		{
		}

		protected virtual void ShowOverviewOnScreen()
		{
		}

		/// <summary>
		/// Subclasses can choose a different completion dialogue based on the modified card.
		/// </summary>
		protected virtual string GetCompletedDialogueId(CardInfo moddedCard)
		{
			return "GainAbilityCompleted";
		}

		protected virtual IEnumerator PreSelectionDialogueSequence()
		{
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("GainAbilityChooseCard", TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait, null, null);
			yield break;
		}

		protected virtual IEnumerator EnterDiskDrive()
		{
			this.diskDrive.Enter();
			yield break;
		}

		protected virtual IEnumerator ExitDiskDrive()
		{
			this.diskDrive.Exit();
			yield break;
		}

		protected virtual IEnumerator PreEjectSequence()
		{
			yield break;
		}

		private void OnCursorEnterScreen(MainInputInteractable screen)
		{
			this.ShowDetailsOnScreen();
		}

		private void OnCursorExitScreen(MainInputInteractable screen)
		{
			this.ShowOverviewOnScreen();
			// Leaving the screen restores the overview face and redraws the current choice, with
			// fromCursorExit set.
			this.DisplayMod(this.currentValidModChoices[this.currentModIndex], true);
		}

		private void OnSelectScreen(MainInputInteractable screen)
		{
			// Setting this ends the WaitWhile in ModifyCardSequence and, in turn, the selection
			// loop.
			this.selectedMod = this.currentValidModChoices[this.currentModIndex];
		}

		private void OnPressLeft()
		{
			this.currentModIndex--;
			// The index wraps around. With 3 choices, pressing left at index 0 moves to 2.
			if (this.currentModIndex < 0)
			{
				this.currentModIndex = this.currentValidModChoices.Count - 1;
			}
			P03AnimationController.Instance.SetHeadTrigger("twitch_left");
			this.PlayPressArrowEffects();
			this.DisplayMod(this.currentValidModChoices[this.currentModIndex], false);
		}

		private void OnPressRight()
		{
			this.currentModIndex++;
			// The index wraps around. With 3 choices, pressing right at index 2 moves back to 0.
			if (this.currentModIndex >= this.currentValidModChoices.Count)
			{
				this.currentModIndex = 0;
			}
			P03AnimationController.Instance.SetHeadTrigger("twitch_right");
			this.PlayPressArrowEffects();
			this.DisplayMod(this.currentValidModChoices[this.currentModIndex], false);
		}

		private void PlayPressArrowEffects()
		{
			P03AnimationController.Instance.FaceRenderer.ShowStatic(0.1f, 0.75f);
			P03AnimationController.Instance.PlayFaceChangeSound();
		}

		[SerializeField]
		protected DiskDrive diskDrive;

		[SerializeField]
		private Transform selectedCardPositionMarker;

		[SerializeField]
		private Transform selectedCardExamineMarker;

		[SerializeField]
		private SelectableCardArray cardArray;

		[SerializeField]
		private CardPile deckPile;

		/// <summary>
		/// Set by the card array's callback, and cleared after a card is backed out and destroyed.
		/// </summary>
		protected SelectableCard selectedCard;

		/// <summary>
		/// The index into currentValidModChoices. It is reset to 0 for each card and kept in range
		/// by the arrow handlers.
		/// </summary>
		protected int currentModIndex;

		private CardModificationInfo selectedMod;

		protected List<CardModificationInfo> modChoices = new List<CardModificationInfo>();

		/// <summary>
		/// Filled by UpdateModChoices for each selected card. It is read by index, so it must not
		/// shrink while a choice is displayed.
		/// </summary>
		protected List<CardModificationInfo> currentValidModChoices = new List<CardModificationInfo>();

		private const string CHOOSE_CARD_DIALOGUE_ID = "GainAbilityChooseCard";

		private const string THINKING_DIALOGUE_ID = "GainAbilityThinking";

		private const string CHOICES_DIALOGUE_ID = "GainAbilityChoices";

		private const string COMPLETED_DIALOGUE_ID = "GainAbilityCompleted";
	}
}
