/*
 * Uses the scissors on one of the opponent's board slots. A slot is valid only if it holds a card
 * without the Uncuttable trait. The base class handles choosing the target and then calls
 * OnValidTargetSelected. That method lifts and tilts the card and plays the cut animation. It
 * spawns a split-card effect in the card's place, destroys the card and pulls the scissors back.
 * Picking an occupied but uncuttable slot shows a taunt line instead.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Pixelplacement;

namespace DiskCardGame
{
	public class ScissorsItem : TargetSlotItem
	{
		/// <summary>
		/// The cut card is rotated to these angles, and the split-card effect reuses them so it
		/// lines up with the card it replaces.
		/// </summary>
		private readonly Vector3 CARD_ROT = new Vector3(90f, 0f, 70f);

		protected override string FirstPersonPrefabId
		{
			get
			{
				return "FirstPersonScissors";
			}
		}

		protected override Vector3 FirstPersonItemPos
		{
			get
			{
				return new Vector3(0f, -1f, 2.5f);
			}
		}

		protected override Vector3 FirstPersonItemEulers
		{
			get
			{
				return new Vector3(-60f, 0f, 0f);
			}
		}

		protected override View SelectionView
		{
			get
			{
				return View.OpponentQueue;
			}
		}

		protected override CursorType SelectionCursorType
		{
			get
			{
				return CursorType.Scissors;
			}
		}

		public override bool ExtraActivationPrerequisitesMet()
		{
			// At least one cuttable opponent card must be on the board before the item can be
			// used.
			return GetValidTargets().Count > 0;
		}

		public override void OnExtraActivationPrerequisitesNotMet()
		{
			HintsHandler.OnClickOnScissorsNoTargets();
		}

		protected override IEnumerator OnValidTargetSelected(CardSlot target, GameObject firstPersonItem)
		{
			PlayableCard targetCard = target.Card;
			// Lifts the card 1.25 units and tilts it over 0.1 s before the cut animation starts.
			Tween.LocalPosition(targetCard.transform, new Vector3(0f, 1.25f, -0.5f), 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			Tween.LocalRotation(targetCard.transform, this.CARD_ROT, 0.1f, 0f, Tween.EaseInOut, Tween.LoopType.None, null, null, true);
			firstPersonItem.GetComponentInChildren<Animator>().SetTrigger("cut");
			yield return new WaitForSeconds(0.65f);
			AudioController.Instance.PlaySound2D("consumable_scissors_use", MixerGroup.TableObjectsSFX, 1f, 0f, null, null, null, null, false);
			// The split-card effect is unparented and moved to the card's world position and
			// rotation before the card is destroyed.
			Transform transform = Singleton<FirstPersonController>.Instance.AnimController.PlayOneShotAnimation("SplitCard", null).transform;
			transform.parent = null;
			transform.position = targetCard.transform.position;
			transform.eulerAngles = this.CARD_ROT;
			// The name is read before the destroy call so it can still be checked after the card
			// object is gone.
			string cardName = targetCard.Info.name;
			UnityEngine.Object.Destroy(targetCard.gameObject);
			yield return new WaitForSeconds(0.5f);
			// Only a card named exactly "Skink" leaves something behind: a new "SkinkTail" card is
			// created in the same slot.
			if (cardName == "Skink")
			{
				yield return base.StartCoroutine(Singleton<BoardManager>.Instance.CreateCardInSlot(CardLoader.GetCardByName("SkinkTail"), target, 0.1f, true));
			}
			Tween.Position(firstPersonItem.transform, firstPersonItem.transform.position + Vector3.back * 4f, 0.2f, 0f, Tween.EaseOut, Tween.LoopType.None, null, null, true);
			yield return new WaitForSeconds(0.15f);
			yield break;
		}

		protected override void OnInvalidTargetSelected(CardSlot targetSlot)
		{
			// Empty slots give no reaction; only a slot holding an Uncuttable card gets the
			// dialogue line.
			if (targetSlot.Card != null)
			{
				CustomCoroutine.Instance.StartCoroutine(Singleton<TextDisplayer>.Instance.ShowThenClear("You can't cut that... It's too thick.", 2.5f, 0f, Emotion.Laughter, TextDisplayer.LetterAnimation.Jitter, DialogueEvent.Speaker.Single, null));
			}
		}

		protected override List<CardSlot> GetAllTargets()
		{
			// Every opponent slot can be hovered, including empty and uncuttable ones.
			return Singleton<BoardManager>.Instance.OpponentSlotsCopy;
		}

		protected override List<CardSlot> GetValidTargets()
		{
			List<CardSlot> list = Singleton<BoardManager>.Instance.OpponentSlotsCopy;
			// Keeps only slots that hold a card without the Uncuttable trait.
			list.RemoveAll((CardSlot x) => x.Card == null || x.Card.Info.HasTrait(Trait.Uncuttable));
			return list;
		}

	}
}
