/*
 * Shows the card's alternatePortrait as the avatar and picks an adornment with a seeded random
 * value. The seed is the length of the English display name, so names of equal length get the same
 * adornment.
 */
using System;
using UnityEngine;

namespace DiskCardGame;

public class OnlineFriendPortrait : DynamicCardPortrait
{
	[SerializeField]
	private SpriteRenderer avatarRenderer;

	[SerializeField]
	private SpriteRenderer adornmentRenderer;

	[SerializeField]
	private Sprite[] adornmentSprites;

	public override void ApplyCardInfo(CardInfo card)
	{
		avatarRenderer.sprite = card.alternatePortrait;
		int adornmentIndex = SeededRandom.Range(0, adornmentSprites.Length, card.DisplayedNameEnglish.Length);
		adornmentRenderer.sprite = adornmentSprites[adornmentIndex];
	}
}
