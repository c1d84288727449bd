/*
 * The player's hand for this card game. Cards are always shown, so show and hide requests do
 * nothing. Each managed update rebuilds row 3 of the board's gamepad grid from the cards in hand,
 * so gamepad navigation follows the hand. Card positions are centered with spacing limited by the
 * hand width. Sort orders rise with hand index, and the card being placed is drawn on top of all
 * others.
 */
using System.Collections;
using DiskCardGame;
using UnityEngine;

namespace GBC;

public class PixelPlayerHand : PlayerHand
{
	[Header("Pixel Hand")]
	[SerializeField]
	private GamepadGridControl boardGamepadGrid;

	private const float DEFAULT_PLACEMENT_SPACING = 0.4425f;

	private const float MAX_HAND_AREA_WIDTH = 3.8f;

	protected override void Start()
	{
		CustomCoroutine.WaitOnConditionThenExecute(() => CardsInHand.Count > 0, delegate
		{
			// Row 3 is selected only after the hand first holds a card, so the gamepad cursor does
			// not start on an empty row.
			boardGamepadGrid.SetRow(3);
		});
	}

	public override void SetShown(bool shown, bool immediate = false)
	{
	}

	public override void OnCardInspected(PlayableCard card)
	{
	}

	public override void ManagedUpdate()
	{
		base.ManagedUpdate();
		// Rebuilt on every managed update, so cards added or removed are navigable in the next
		// frame.
		boardGamepadGrid.Rows[3].interactables.Clear();
		CardsInHand.ForEach(delegate (PlayableCard x)
		{
			boardGamepadGrid.Rows[3].interactables.Add(x);
		});
	}

	protected override void PlayCardAddedToHandSound(PlayableCard card)
	{
		card.Anim.PlayRiffleSound();
	}

	protected override IEnumerator CleanUpCard(PlayableCard card)
	{
		yield break;
	}

	protected override void SetCardPositions()
	{
		// Spacing is the smaller of 3.8 divided by the card count and 0.4425. Four cards give
		// 0.4425, and ten cards give 0.38.
		float spacing = MAX_HAND_AREA_WIDTH / (float)CardsInHand.Count;
		spacing = Mathf.Min(spacing, DEFAULT_PLACEMENT_SPACING);
		// Centers the row on x = 0. With 4 cards at 0.4425, the first card sits at -0.66375 and
		// the last at +0.66375.
		float firstCardX = (float)CardsInHand.Count * (0f - spacing) * 0.5f + spacing * 0.5f;
		foreach (PlayableCard card in CardsInHand)
		{
			if (!(card != null))
			{
				continue;
			}
			if (choosingSlotCard != card)
			{
				int cardIndex = CardsInHand.IndexOf(card);
				float x = firstCardX + spacing * (float)cardIndex;
				// Depth falls by cardZSpacing for each index, matching the sort order set below.
				card.transform.localPosition = new Vector3(card.transform.localPosition.x, card.transform.localPosition.y, 1f - cardZSpacing * (float)cardIndex);
				card.UpdateHandPosition(new Vector3(x, 0f, 0f));
				(card.StatsLayer as RenderPixelStatsLayer).SetSortOrder((cardIndex + 1) * 10);
			}
			else
			{
				(card.StatsLayer as RenderPixelStatsLayer).SetSortOrder((CardsInHand.Count + 1) * 10);
			}
		}
	}

	protected override bool AllowCardInHandSelection(PlayableCard card)
	{
		// A card can be selected only if it is not the card being placed, and either no slot is
		// being chosen or the card being placed costs no blood. The hammer must also be inactive,
		// and it must be the player's main phase.
		if (choosingSlotCard != card && (!Singleton<BoardManager>.Instance.ChoosingSlot || choosingSlotCard.Info.BloodCost <= 0))
		{
			return !Singleton<HammerButton>.Instance.Active && Singleton<TurnManager>.Instance.IsPlayerMainPhase;
		}
		return false;
	}
}
