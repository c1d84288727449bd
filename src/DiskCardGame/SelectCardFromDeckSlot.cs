/*
 * A table slot where a card is chosen from the deck and placed. SelectFromCards first flies off
 * any card already on the slot, then switches to the deck-selection view and lets a
 * SelectableCardArray run the choice. The picked card is stored in Card, moved onto the slot and
 * the completion callback is invoked. The protected virtual hooks for moving, flying off,
 * disabling and destroying the held card let subclasses act on something other than a single card.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class SelectCardFromDeckSlot : HighlightedInteractable
{
	[Header("Select Card From Deck")]
	[SerializeField]
	private SelectableCardArray cardSelector;

	[SerializeField]
	private CardPile pile;

	/// <summary>
	/// Called on a look-down press, but only while a card sits on the slot.
	/// </summary>
	public Action backOutInputPressed;

	/// <summary>
	/// Flying cards leave toward negative z by 3 units.
	/// </summary>
	private readonly Vector3 FLY_OFF_OFFSET = new Vector3(0f, 0f, -3f);

	public const View SELECT_CARD_VIEW = View.DeckSelection;

	public SelectableCard Card { get; private set; }

	public void SelectFromCards(List<CardInfo> cards, Action OnCompleteCallback = null, bool forPositiveEffect = true)
	{
		FlyOffCard();
		StartCoroutine(SelectCardSequence(cards, OnCompleteCallback, forPositiveEffect));
	}

	/// <summary>
	/// The card settles 0.025 units above the slot, turned -270 degrees about x relative to the
	/// slot's rotation. The placement sound plays when the move tween completes, and position and
	/// rotation can start after separate delays.
	/// </summary>
	public void PlaceCardOnSlot(Transform cardTransform, float duration, float moveDelay = 0f, float rotateDelay = 0f)
	{
		Tween.Position(cardTransform, base.transform.position + base.transform.up * 0.025f, duration, moveDelay, Tween.EaseOut, Tween.LoopType.None, null, delegate
		{
			AudioController.Instance.PlaySound3D("cardquick#4", MixerGroup.CardPaperSFX, cardTransform.position);
		});
		Tween.Rotation(cardTransform, base.transform.rotation.eulerAngles + new Vector3(-270f, 0f, 0f), duration, rotateDelay, Tween.EaseOut, Tween.LoopType.None, null, null);
	}

	public void RevealAndEnable()
	{
		SetShown(shown: true);
		ShowState(HighlightedInteractable.State.Interactable, immediate: false, 0.2f);
		SetEnabled(enabled: true);
		if (Card != null)
		{
			Card.SetInteractionEnabled(enabled: true);
		}
	}

	public void Disable()
	{
		ShowState(HighlightedInteractable.State.NonInteractable, immediate: false, 0.15f);
		SetEnabled(enabled: false);
		if (Card != null)
		{
			SetCardDisabled(Card);
		}
	}

	/// <summary>
	/// Card is cleared after the fly-off, so later calls do nothing until a new card is chosen.
	/// </summary>
	public void FlyOffCard()
	{
		if (Card != null)
		{
			FlyOffCard(Card);
			Card = null;
		}
	}

	public void DestroyCard()
	{
		if (Card != null)
		{
			DestroyCard(Card);
		}
	}

	public override void ManagedUpdate()
	{
		if (backOutInputPressed != null && Card != null && InputButtons.GetButtonDown(Button.LookDown))
		{
			backOutInputPressed();
		}
	}

	/// <summary>
	/// Two-stage move: the card rises to 0.5 above the slot over 0.15 s. The placement starts after
	/// a 0.25 s delay, once the rise has ended, and lowers it over 0.1 s, with the rotation
	/// starting at 0.075 s.
	/// </summary>
	protected virtual void MoveCardToSlot(Transform cardTransform)
	{
		Tween.Position(cardTransform, base.transform.position + base.transform.up * 0.5f, 0.15f, 0f);
		PlaceCardOnSlot(cardTransform, 0.1f, 0.25f, 0.075f);
	}

	protected virtual void FlyOffCard(SelectableCard card)
	{
		Card.ExitBoard(0.4f, FLY_OFF_OFFSET);
	}

	protected virtual void SetCardDisabled(SelectableCard card)
	{
		Card.SetInteractionEnabled(enabled: false);
	}

	protected virtual void DestroyCard(SelectableCard card)
	{
		UnityEngine.Object.Destroy(Card.gameObject);
	}

	/// <summary>
	/// Unlocking the view lets the player look around during selection. The selector reports the
	/// picked card through the delegate, which sets Card, and gets a condition that is true only
	/// once card merging is learned and the current view is the merge-slot view.
	/// </summary>
	private IEnumerator SelectCardSequence(List<CardInfo> cards, Action OnCompleteCallback, bool forPositiveEffect = true)
	{
		Singleton<RuleBookController>.Instance.SetShown(shown: false);
		Singleton<ViewManager>.Instance.SwitchToView(View.DeckSelection);
		Singleton<ViewManager>.Instance.Controller.LockState = ViewLockState.Unlocked;
		yield return cardSelector.SelectCardFrom(cards, pile, delegate(SelectableCard c)
		{
			Card = c;
		}, () => ProgressionData.LearnedMechanic(MechanicsConcept.CardMerging) && Singleton<ViewManager>.Instance.CurrentView == View.CardMergeSlots, forPositiveEffect);
		if (Card != null)
		{
			MoveCardToSlot(Card.transform);
			Singleton<RuleBookController>.Instance.SetShown(shown: false);
		}
		// Callback runs whether or not a card was picked; callers can check Card to tell.
		OnCompleteCallback?.Invoke();
	}
}
