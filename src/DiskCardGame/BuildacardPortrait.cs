/*
 * Assembles a build-a-card portrait from top, face and bottom sprite layers. The indices come
 * either from the first mod with portrait data, through ApplyCardInfo, or straight from
 * ApplyPortraitInfo. Without such a mod nothing changes.
 */
using UnityEngine;

namespace DiskCardGame;

public class BuildACardPortrait : DynamicCardPortrait
{
	[SerializeField]
	private SpriteRenderer top;

	[SerializeField]
	private SpriteRenderer face;

	[SerializeField]
	private SpriteRenderer bottom;

	private const string SPRITES_PATH = "Art/Cards/BuildACardPortraits/";

	public override void ApplyCardInfo(CardInfo card)
	{
		CardModificationInfo cardModificationInfo = card.Mods.Find((CardModificationInfo x) => x.buildACardPortraitInfo != null);
		if (cardModificationInfo != null)
		{
			ApplyPortraitInfo(cardModificationInfo.buildACardPortraitInfo);
		}
	}

	public void ApplyPortraitInfo(BuildACardPortraitInfo info)
	{
		// spriteIndices must hold at least three entries, in top, face, bottom order.
		Generate(info.spriteIndices[0], info.spriteIndices[1], info.spriteIndices[2]);
	}

	private void Generate(int topIndex, int faceIndex, int bottomIndex)
	{
		// Sprite names are one-based, so a topIndex of 2 loads buildacard_top_3.
		top.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BuildACardPortraits/", "buildacard_top", topIndex + 1));
		face.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BuildACardPortraits/", "buildacard_face", faceIndex + 1));
		bottom.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BuildACardPortraits/", "buildacard_bottom", bottomIndex + 1));
	}
}
