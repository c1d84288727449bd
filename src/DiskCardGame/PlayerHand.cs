/*
 * Holds the player's hand of cards and runs the path from draw to play. AddCardToHand fires draw
 * triggers before listing the card. OnCardSelected starts SelectSlotForCard, which moves through
 * sacrifices, slot choice, PlayCardOnSlot and cost payment. OnCardInspected restacks card depth
 * whenever the focus card changes, and ManagedUpdate calls SetCardPositions every frame; that
 * method, like rotation, sound and cleanup here, is left for subclasses to fill in. While
 * choosingSlotCard is set, it blocks further selection and holds any new slot choice until the
 * current one finishes.
 */
using System.Collections;
using System.Collections.Generic;
using Pixelplacement;
using UnityEngine;

namespace DiskCardGame;

public class PlayerHand : Singleton<PlayerHand>
{
	private List<PlayableCard> cardsInHand = new List<PlayableCard>();

	protected PlayableCard choosingSlotCard;

	/// <summary>
	/// Local z gap per stacking step, used by OnCardInspected.
	/// </summary>
	[SerializeField]
	protected float cardZSpacing = 0.02f;

	[SerializeField]
	protected Transform cardsParent;

	public bool InspectingLocked { get; set; }

	public bool PlayingLocked { get; set; }

	public Card CurrentInspectedCard { get; private set; }

	public int CardsDrawnThisTurn { get; set; }

	public List<PlayableCard> CardsInHand => cardsInHand;

	public bool ChoosingSlot => choosingSlotCard != null;

	public PlayableCard ChoosingSlotCard => choosingSlotCard;

	/// <summary>
	/// Hides the hand at start without animation; in this class, hiding deactivates the whole
	/// object.
	/// </summary>
	protected virtual void Start()
	{
		Singleton<PlayerHand>.FindInstance();
		SetShown(shown: false, immediate: true);
	}

	public override void ManagedUpdate()
	{
		// Skipped when the hand is empty, which also keeps PlayerHand3D's spacing division from
		// seeing a count of zero.
		if (cardsInHand.Count > 0)
		{
			SetCardPositions();
		}
	}

	public virtual void SetShown(bool shown, bool immediate = false)
	{
		base.gameObject.SetActive(shown);
	}

	public void SetCardsInteractionEnabled(bool interactionEnabled)
	{
		CardsInHand.ForEach(delegate(PlayableCard x)
		{
			x.SetInteractionEnabled(interactionEnabled);
		});
	}

	public void Initialize()
	{
		SetShown(shown: true);
		base.enabled = true;
		InspectingLocked = false;
		SetCardsInteractionEnabled(interactionEnabled: true);
	}

	public virtual IEnumerator CleanUp()
	{
		base.enabled = false;
		// The list is copied and cleared before any card coroutine runs, so the hand reads as
		// empty throughout. Destroyed cards, which compare equal to null in Unity, are skipped,
		// and the rest are cleaned up one after another.
		List<PlayableCard> cardsToCleanUp = new List<PlayableCard>(cardsInHand);
		cardsInHand.Clear();
		foreach (PlayableCard card in cardsToCleanUp)
		{
			if (card != null)
			{
				yield return CleanUpCard(card);
			}
		}
	}

	public void ParentCardToHand(PlayableCard card, Vector3 startPositionOffset)
	{
		// Stops any tween still moving the card so it cannot fight the new placement.
		Tween.Cancel(card.transform.GetInstanceID());
		card.transform.SetParent(cardsParent);
		card.transform.position = base.transform.position + startPositionOffset;
		// z is reset to 0 here and set again by OnCardInspected once the card joins the hand.
		card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 0f);
		SetCardRotation(card, 0f);
	}

	public virtual void OnCardInspected(PlayableCard card)
	{
		if (!CardsInHand.Contains(card) || CardInteractionLocked())
		{
			return;
		}
		card.Anim.PlayRiffleSound();
		int inspectedIndex = cardsInHand.IndexOf(card);
		CurrentInspectedCard = card;
		foreach (PlayableCard otherCard in cardsInHand)
		{
			if (otherCard != null && otherCard != card)
			{
				int otherIndex = cardsInHand.IndexOf(otherCard);
				// Cards nearer the focus card get more negative z. Example with 5 cards, spacing
				// 0.02 and focus index 2: indexes 1 and 3 get depth 3 (z -0.06), and indexes 0 and
				// 4 get depth 2 (z -0.04).
				int stackDepth = cardsInHand.Count - 1 - Mathf.Abs(otherIndex - inspectedIndex);
				otherCard.transform.localPosition = new Vector3(otherCard.transform.localPosition.x, otherCard.transform.localPosition.y, (0f - cardZSpacing) * (float)stackDepth);
			}
		}
		// The focus card always gets the most negative z: at least 0.25, or (count + 1) * spacing
		// if that is larger. This always exceeds the largest neighbour depth of (count - 2) *
		// spacing.
		float z = Mathf.Max(0.25f, ((float)cardsInHand.Count + 1f) * cardZSpacing);
		card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 0f - z);
	}

	public void OnCardSelected(PlayableCard card)
	{
		// The base rule refuses selection while any card is choosing a slot.
		if (!CardsInHand.Contains(card) || !AllowCardInHandSelection(card))
		{
			return;
		}
		card.Anim.PlayRiffleSound();
		// PlayingLocked blocks playing only; the draw-phase feedback below still runs.
		if (!PlayingLocked)
		{
			if (card.CanPlay())
			{
				StartCoroutine(SelectSlotForCard(card));
			}
			else
			{
				HintsHandler.OnNonplayableCardClicked(card, CardsInHand);
				card.Anim.LightNegationEffect();
				// The cast assumes a paper-card animator; the blood cost particles show only
				// before the basic tutorial is done.
				if (!StoryEventsData.EventCompleted(StoryEvent.BasicTutorialCompleted))
				{
					((PaperCardAnimationController)card.Anim).PlayBloodCostParticles();
				}
			}
		}
		if (Singleton<TurnManager>.Instance.IsPlayerDrawPhase)
		{
			HintsHandler.CardClickedDuringDrawPhase();
			card.Anim.LightNegationEffect();
		}
	}

	public IEnumerator AddCardToHand(PlayableCard card)
	{
		// Uses the default spawn offset with no delay before the draw triggers.
		yield return AddCardToHand(card, new Vector3(0f, 5f, 1.5f), 0f);
	}

	public IEnumerator AddCardToHand(PlayableCard card, Vector3 spawnOffset, float onDrawnTriggerDelay)
	{
		// Counted at the start, before any trigger or wait.
		CardsDrawnThisTurn++;
		ParentCardToHand(card, spawnOffset);
		yield return new WaitForSeconds(onDrawnTriggerDelay);
		// The card is not in CardsInHand until both triggers finish, so per-frame positioning and
		// hand lookups ignore it meanwhile.
		if (card.TriggerHandler.RespondsToTrigger(Trigger.Drawn))
		{
			yield return card.TriggerHandler.OnTrigger(Trigger.Drawn);
		}
		yield return Singleton<GlobalTriggerHandler>.Instance.TriggerAll(Trigger.OtherCardDrawn, triggerFacedown: false, card);
		cardsInHand.Add(card);
		// Makes the new card the focus, bringing it to the front of the stack.
		OnCardInspected(card);
		SetCardPositions();
		PlayCardAddedToHandSound(card);
	}

	public IEnumerator PlayCardOnSlot(PlayableCard card, CardSlot slot)
	{
		if (!CardsInHand.Contains(card))
		{
			yield break;
		}
		// Removed before the PlayFromHand trigger, so the trigger already sees the card out of the
		// hand; board resolution follows with a 0.1 delay.
		RemoveCardFromHand(card);
		if (card.TriggerHandler.RespondsToTrigger(Trigger.PlayFromHand))
		{
			yield return card.TriggerHandler.OnTrigger(Trigger.PlayFromHand);
		}
		yield return Singleton<BoardManager>.Instance.ResolveCardOnBoard(card, slot, 0.1f);
	}

	/// <summary>
	/// Refocuses the first remaining card so depths are restacked around it; an emptied hand needs
	/// no restack.
	/// </summary>
	public void RemoveCardFromHand(PlayableCard card)
	{
		cardsInHand.Remove(card);
		if (cardsInHand.Count > 0)
		{
			OnCardInspected(cardsInHand[0]);
		}
	}

	protected virtual bool AllowCardInHandSelection(PlayableCard card)
	{
		return !ChoosingSlot;
	}

	/// <summary>
	/// The base cleanup destroys the card at once; PlayerHand3D animates it away first.
	/// </summary>
	protected virtual IEnumerator CleanUpCard(PlayableCard card)
	{
		Object.Destroy(card.gameObject);
		yield break;
	}

	protected virtual void SetCardRotation(Card c, float zRot)
	{
	}

	protected virtual bool CardInteractionLocked()
	{
		return InspectingLocked;
	}

	protected virtual void SetCardPositions()
	{
	}

	protected virtual void PlayCardAddedToHandSound(PlayableCard card)
	{
	}

	protected virtual void OnSelectSlotStartedForCard(PlayableCard card)
	{
	}

	/// <summary>
	/// Runs one card's full play attempt with the whole hand disabled. At the end it always
	/// re-enables the hand and clears choosingSlotCard, whether the card was played, the sacrifice
	/// was cancelled or no slot was picked.
	/// </summary>
	private IEnumerator SelectSlotForCard(PlayableCard card)
	{
		CardsInHand.ForEach(delegate(PlayableCard x)
		{
			x.SetEnabled(enabled: false);
		});
		// If another card is still choosing a slot, this waits for it to finish first.
		yield return new WaitWhile(() => ChoosingSlot);
		OnSelectSlotStartedForCard(card);
		if (Singleton<RuleBookController>.Instance != null)
		{
			Singleton<RuleBookController>.Instance.SetShown(false, true);
		}
		// Reset so a cancellation from an earlier attempt does not skip this one.
		Singleton<BoardManager>.Instance.CancelledSacrifice = false;
		// From here on ChoosingSlot is true, which blocks other selections.
		choosingSlotCard = card;
		if (card != null && card.Anim != null)
		{
			card.Anim.SetSelectedToPlay(selectedToPlay: true);
		}
		Singleton<BoardManager>.Instance.ShowCardNearBoard(card, shown: true);
		if (Singleton<TurnManager>.Instance.SpecialSequencer != null)
		{
			yield return Singleton<TurnManager>.Instance.SpecialSequencer.CardSelectedFromHand(card);
		}
		bool cardWasPlayed = false;
		bool hasBloodCost = card.Info.BloodCost > 0;
		if (hasBloodCost)
		{
			// Sacrifices are chosen from occupied player slots, and only when the card costs
			// blood.
			List<CardSlot> occupiedSlots = Singleton<BoardManager>.Instance.PlayerSlotsCopy.FindAll((CardSlot x) => x.Card != null);
			yield return Singleton<BoardManager>.Instance.ChooseSacrificesForCard(occupiedSlots, card);
		}
		if (!Singleton<BoardManager>.Instance.CancelledSacrifice)
		{
			List<CardSlot> emptySlots = Singleton<BoardManager>.Instance.PlayerSlotsCopy.FindAll((CardSlot x) => x.Card == null);
			// Only empty player slots are offered; a null LastSelectedSlot afterwards counts as no
			// slot picked.
			yield return Singleton<BoardManager>.Instance.ChooseSlot(emptySlots, !hasBloodCost);
			CardSlot lastSelectedSlot = Singleton<BoardManager>.Instance.LastSelectedSlot;
			if (lastSelectedSlot != null)
			{
				cardWasPlayed = true;
				card.Anim.SetSelectedToPlay(selectedToPlay: false);
				yield return PlayCardOnSlot(card, lastSelectedSlot);
				// Bones and energy are spent only after the card is on the board, so a card that
				// is not placed costs nothing.
				if (card.Info.BonesCost > 0)
				{
					yield return Singleton<ResourcesManager>.Instance.SpendBones(card.Info.BonesCost);
				}
				if (card.EnergyCost > 0)
				{
					yield return Singleton<ResourcesManager>.Instance.SpendEnergy(card.EnergyCost);
				}
			}
		}
		if (!cardWasPlayed)
		{
			// An unplayed card is taken back from its spot near the board.
			Singleton<BoardManager>.Instance.ShowCardNearBoard(card, shown: false);
		}
		choosingSlotCard = null;
		if (card != null && card.Anim != null)
		{
			card.Anim.SetSelectedToPlay(selectedToPlay: false);
		}
		CardsInHand.ForEach(delegate(PlayableCard x)
		{
			x.SetEnabled(enabled: true);
		});
	}
}
