/*
 * Always forces an emissive portrait, and writes the snapshot into _RenderTexture instead of
 * _MainTex.
 */
using UnityEngine;

namespace DiskCardGame;

public class GravestoneRenderStatsLayer : RenderStatsLayer
{
	protected override string MainTextureId => "_RenderTexture";

	public override void RenderCard(CardRenderInfo info)
	{
		info.forceEmissivePortrait = true;
		base.RenderCard(info);
	}
}
