/*
 * Lets the base displayer fill in the card, then moves the attack and health texts to mirrored x
 * positions, ±0.28 for gemified cards and ±0.37 otherwise, while keeping each text's y.
 */
using UnityEngine;

namespace DiskCardGame;

public class DiskScreenCardDisplayer : CardDisplayer3D
{
	private const float DEFAULT_STAT_TEXT_X = 0.37f;

	private const float GEMIFIED_STAT_TEXT_X = 0.28f;

	public override void DisplayInfo(CardRenderInfo renderInfo, PlayableCard playableCard)
	{
		base.DisplayInfo(renderInfo, playableCard);
		if (renderInfo.baseInfo.Gemified)
		{
			// Assigning a Vector2 to localPosition also sets z to 0.
			attackText.transform.localPosition = new Vector2(-0.28f, attackText.transform.localPosition.y);
			healthText.transform.localPosition = new Vector2(0.28f, healthText.transform.localPosition.y);
		}
		else
		{
			attackText.transform.localPosition = new Vector2(-0.37f, attackText.transform.localPosition.y);
			healthText.transform.localPosition = new Vector2(0.37f, healthText.transform.localPosition.y);
		}
	}
}
