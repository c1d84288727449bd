/*
 * Assembles a death card portrait from head, mouth and eye sprites chosen by the card's
 * deathCardInfo mod. A card with no such mod keeps whatever sprites were already set.
 */
using System;
using UnityEngine;

namespace DiskCardGame;

public class DeathCardPortrait : DynamicCardPortrait
{
	public const int NUM_MOUTHS = 6;

	public const int NUM_EYES = 6;

	[SerializeField]
	private SpriteRenderer head;

	[SerializeField]
	private SpriteRenderer mouth;

	[SerializeField]
	private SpriteRenderer eyes;

	[SerializeField]
	private SpriteRenderer eyesEmission;

	[SerializeField]
	private GameObject eyeBlocker;

	public override void ApplyCardInfo(CardInfo card)
	{
		// Find returns the first mod carrying deathCardInfo, so only that mod decides the face.
		CardModificationInfo cardModificationInfo = card.Mods.Find((CardModificationInfo x) => x.deathCardInfo != null);
		if (cardModificationInfo != null)
		{
			DisplayFace(cardModificationInfo.deathCardInfo.headType, cardModificationInfo.deathCardInfo.mouthIndex, cardModificationInfo.deathCardInfo.eyesIndex, cardModificationInfo.deathCardInfo.lostEye);
		}
	}

	private void DisplayFace(CompositeFigurine.FigurineType headType, int mouthIndex, int eyesIndex, bool lostEye)
	{
		// The head sprite name uses the figurine type's enum name in lower case.
		head.sprite = ResourceBank.Get<Sprite>("Art/Cards/DeathcardPortraits/deathcard_head_" + headType.ToString().ToLowerInvariant());
		// Indices are zero-based but resource names count from one, so mouthIndex 0 loads
		// deathcard_mouth_1.
		mouth.sprite = ResourceBank.Get<Sprite>("Art/Cards/DeathcardPortraits/deathcard_mouth_" + (mouthIndex + 1));
		eyes.sprite = ResourceBank.Get<Sprite>("Art/Cards/DeathcardPortraits/deathcard_eyes_" + (eyesIndex + 1));
		// The emission sprite is the glowing counterpart of the same eyes sprite.
		eyesEmission.sprite = ResourceBank.Get<Sprite>("Art/Cards/DeathcardPortraits/deathcard_eyes_" + (eyesIndex + 1) + "_emission");
		// The blocker object is shown only when lostEye is set.
		eyeBlocker.SetActive(lostEye);
	}
}
