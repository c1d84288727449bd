/*
 * Renders cards like its paper base, but with the portrait at 90% opacity.
 */
using UnityEngine;

namespace DiskCardGame;

public class CanvasRenderStatsLayer : PaperRenderStatsLayer
{
	public override void RenderCard(CardRenderInfo info)
	{
		info.portraitColor = new Color(1f, 1f, 1f, 0.9f);
		base.RenderCard(info);
	}
}
