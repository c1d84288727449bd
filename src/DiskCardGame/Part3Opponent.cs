/*
 * Opponent presentation for part three, with blueprints from the Part3 subfolder. Bounty hunters
 * enter through the turn plan and get an introduction when newly queued, and blueprint turn mods
 * can overclock queued cards. Surrender is offered by making P03's face clickable. The face
 * interactable created when surrender is offered is kept in a field so SetSurrenderEnabled can
 * toggle it, and accepting or revoking surrender clears it through P03ScreenInteractables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class Part3Opponent : Opponent
	{
		private MainInputInteractable surrenderInteractable;

		protected override string BlueprintSubfolderName => "Part3";

		public IEnumerator ShowCardAboveHandWithDialogue(CardInfo cardInfo, string dialogueId)
		{
			// Hand inspection and interaction stay locked until the card has been returned to the
			// hand at the end.
			Singleton<PlayerHand>.Instance.InspectingLocked = true;
			Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(false);
			PlayableCard card = CardSpawner.SpawnPlayableCard(cardInfo);
			(Singleton<PlayerHand>.Instance as PlayerHand3D).ParentCardToHand(card, Vector3.up * 5f + Vector3.left * 2f);
			(Singleton<PlayerHand>.Instance as PlayerHand3D).MoveCardAboveHand(card);
			yield return new WaitForSeconds(2f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent(dialogueId, TextDisplayer.MessageAdvanceMode.Input, TextDisplayer.EventIntersectMode.Wait);
			yield return (Singleton<PlayerHand>.Instance as PlayerHand3D).AddCardToHand(card, card.transform.position - Singleton<PlayerHand>.Instance.transform.position, 0f);
			Singleton<PlayerHand>.Instance.InspectingLocked = false;
			Singleton<PlayerHand>.Instance.SetCardsInteractionEnabled(true);
		}

		public override List<List<CardInfo>> ModifyTurnPlan(List<List<CardInfo>> turnPlan)
		{
			return BountyHunterGenerator.TryAddBountyHunterToTurnPlan(turnPlan);
		}

		public override IEnumerator QueueNewCards(bool doTween = true, bool changeView = true)
		{
			// The snapshot is taken before queuing so that only a bounty hunter added by this
			// call, not one already waiting, triggers the introduction. If several are queued,
			// only the first one found is checked.
			List<PlayableCard> oldQueue = new List<PlayableCard>(Queue);
			yield return base.QueueNewCards(doTween, changeView);
			PlayableCard card = Queue.Find((PlayableCard c) => c.GetComponent<BountyHunter>() != null);
			if (card != null && !oldQueue.Contains(card))
			{
				yield return card.GetComponent<BountyHunter>().IntroductionSequence();
			}
		}

		protected override void ModifyQueuedCard(PlayableCard card)
		{
			// Without a blueprint there are no turn mods to apply.
			if (!(Blueprint != null))
			{
				return;
			}
			int turnNum = Singleton<TurnManager>.Instance.TurnNumber;
			// The turn-index guard keeps a turn number past the blueprint's last turn from
			// indexing out of range.
			if (Blueprint.turns.Count > turnNum && Blueprint.turns[turnNum] != null)
			{
				EncounterBlueprintData.TurnModBlueprint turnMod = Blueprint.turnMods.Find((EncounterBlueprintData.TurnModBlueprint x) => x.turn == turnNum);
				// The mod must be marked for overclocking and apply at or below the current
				// difficulty. Terrain cards are skipped, and the fromOverclock flag keeps a card
				// from being overclocked twice if it passes through here again.
				if (turnMod != null && turnMod.applyAtDifficulty <= Difficulty && turnMod.overlockCards && !card.Info.HasTrait(Trait.Terrain) && !card.TemporaryMods.Exists((CardModificationInfo x) => x.fromOverclock))
				{
					CardModificationInfo overclockMod = new CardModificationInfo(1, 0);
					overclockMod.fromOverclock = true;
					card.AddTemporaryMod(overclockMod);
					card.Anim.SetOverclocked(overclocked: true);
				}
			}
		}

		protected override IEnumerator VisualizePrePlayQueuedCards()
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.OpponentQueue, false, false);
			yield return new WaitForSeconds(0.15f);
		}

		protected override IEnumerator VisualizeOfferSurrender(Action surrenderAcceptedCallback)
		{
			Singleton<ViewManager>.Instance.SwitchToView(View.Default, false, false);
			yield return new WaitForSeconds(0.25f);
			yield return Singleton<TextDisplayer>.Instance.PlayDialogueEvent("P03Surrender");
			// Hovering over the face shows the accept face, moving away restores the flag, and
			// releasing a selection accepts.
			surrenderInteractable = Singleton<P03ScreenInteractables>.Instance.AssignFaceMainInteractable(CursorType.Point, delegate
			{
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SurrenderAccept, false, true);
			}, delegate
			{
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SurrenderFlag, false, true);
			}, null, delegate
			{
				surrenderAcceptedCallback();
			});
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SurrenderFlag, true, true);
		}

		protected override void SetSurrenderEnabled(bool surrenderEnabled)
		{
			if (surrenderInteractable != null)
			{
				surrenderInteractable.SetEnabled(surrenderEnabled);
			}
			// Both surrender faces count, so enabling while the accept face is shown keeps it; the
			// face is switched only when it disagrees with the new state.
			bool showingSurrenderFace = P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.SurrenderFlag || P03AnimationController.Instance.CurrentFace == P03AnimationController.Face.SurrenderAccept;
			if (surrenderEnabled && !showingSurrenderFace)
			{
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.SurrenderFlag, true, true);
			}
			else if (!surrenderEnabled && showingSurrenderFace)
			{
				P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Default, true, true);
			}
		}

		protected override IEnumerator VisualizeAcceptSurrender()
		{
			Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Angry, true, true);
			yield return new WaitForSeconds(0.5f);
		}

		protected override void VisualizeRevokeSurrender()
		{
			Singleton<P03ScreenInteractables>.Instance.ClearFaceInteractables();
			P03AnimationController.Instance.SwitchToFace(P03AnimationController.Face.Angry, true, true);
		}
	}
}
