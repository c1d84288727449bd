/*
 * A paper layer whose image comes from a dedicated live camera rather than from queued snapshots.
 * Giant selects the larger camera and texture, and CardRenderCamera supplies EmissionTexture when
 * it creates the camera.
 */
using UnityEngine;

namespace DiskCardGame;

public class RenderLiveStatsLayer : PaperRenderStatsLayer
{
	public bool Giant { get; set; }

	public RenderTexture EmissionTexture { private get; set; }

	public void FindBendableRenderer()
	{
		// The bendable renderer is found at runtime as the first SkinnedMeshRenderer below this
		// object, inactive ones included.
		bendableCardRenderer = GetComponentInChildren<SkinnedMeshRenderer>(includeInactive: true);
		bendable = true;
	}

	public override void RenderCard(CardRenderInfo info)
	{
		if (CardDisplayer3D.EmissionEnabledForCard(info, PlayableCard) && EmissionTexture != null)
		{
			// The live emission texture is bound only when emission is on and a texture exists;
			// otherwise the black square is used.
			Material.SetTexture("_EmissionMap", EmissionTexture);
		}
		else
		{
			DisableEmission();
		}
		// Dead cards are not re-rendered and keep their last image.
		if (PlayableCard == null || !PlayableCard.Dead)
		{
			Singleton<CardRenderCamera>.Instance.LiveRenderCard(info, this, PlayableCard);
		}
	}

	private void OnDisable()
	{
		if (!(Singleton<CardRenderCamera>.Instance == null))
		{
			// Releases the live camera and its textures.
			Singleton<CardRenderCamera>.Instance.StopLiveRenderCard(this);
		}
	}
}
