/*
 * Builds a bounty hunter's face from four stacked sprite layers: face, hat, mouth and eyes. When a
 * card's info is applied, the first mod carrying bounty hunter data supplies four zero-based
 * indices, and each index picks a sprite from the same art folder. Cards without such a mod keep
 * whatever sprites were already set.
 */
using UnityEngine;

namespace DiskCardGame;

public class BountyHunterPortrait : DynamicCardPortrait
{
	[SerializeField]
	private SpriteRenderer face;

	[SerializeField]
	private SpriteRenderer hat;

	[SerializeField]
	private SpriteRenderer mouth;

	[SerializeField]
	private SpriteRenderer eyes;

	private const string SPRITES_PATH = "Art/Cards/BountyHunterPortraits/";

	public override void ApplyCardInfo(CardInfo card)
	{
		CardModificationInfo cardModificationInfo = card.Mods.Find((CardModificationInfo x) => x.bountyHunterInfo != null);
		if (cardModificationInfo != null)
		{
			BountyHunterInfo bountyHunterInfo = cardModificationInfo.bountyHunterInfo;
			Generate(bountyHunterInfo.faceIndex, bountyHunterInfo.hatIndex, bountyHunterInfo.mouthIndex, bountyHunterInfo.eyesIndex);
		}
	}

	private void Generate(int faceIndex, int hatIndex, int mouthIndex, int eyesIndex)
	{
		// Indices are stored zero-based but sprite names are numbered from one, so a faceIndex of
		// 0 loads bountyhunter_face_1.
		face.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BountyHunterPortraits/", "bountyhunter_face", faceIndex + 1));
		hat.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BountyHunterPortraits/", "bountyhunter_hat", hatIndex + 1));
		mouth.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BountyHunterPortraits/", "bountyhunter_mouth", mouthIndex + 1));
		eyes.sprite = ResourceBank.Get<Sprite>(string.Format("{0}{1}_{2}", "Art/Cards/BountyHunterPortraits/", "bountyhunter_eyes", eyesIndex + 1));
	}
}
