/*
 * Base for card surfaces that display a rendered card image. RenderCard queues a snapshot with
 * CardRenderCamera, which later hands back copied textures. Each new copy destroys the previous
 * one, and OnDestroy destroys both copies plus the material unless PreserveMaterialOnDestroy is
 * set.
 */
using UnityEngine;

namespace DiskCardGame;

public class RenderStatsLayer : ManagedBehaviour
{
	private PlayableCard playableCard;

	/// <summary>
	/// Static, so the black square is loaded once and shared by all layers.
	/// </summary>
	private static Texture blackSquareTexture;

	private Texture copiedMainTexture;

	private Texture copiedEmissiveTexture;

	public bool PreserveMaterialOnDestroy { get; set; }

	public virtual Renderer Renderer => RigidRenderer;

	public virtual Material Material
	{
		get
		{
			return Renderer.material;
		}
		set
		{
			Renderer.material = value;
		}
	}

	protected PlayableCard PlayableCard
	{
		get
		{
			if (playableCard == null)
			{
				// The search includes this object, and it repeats while nothing has been found.
				playableCard = base.transform.GetComponentInParent<PlayableCard>();
			}
			return playableCard;
		}
	}

	protected Renderer RigidRenderer => GetComponent<Renderer>();

	/// <summary>
	/// Subclasses can return false so that only emission is refreshed by snapshots.
	/// </summary>
	protected virtual bool RenderToMainTexture => true;

	protected virtual string MainTextureId => "_MainTex";

	public virtual void RenderCard(CardRenderInfo info)
	{
		if (Renderer != null)
		{
			bool emissionEnabled = CardDisplayer3D.EmissionEnabledForCard(info, PlayableCard);
			// Emission is blanked at once so no stale glow shows while the snapshot waits in the
			// queue.
			if (!emissionEnabled)
			{
				DisableEmission();
			}
			Singleton<CardRenderCamera>.Instance.QueueStatsLayerForRender(info, this, PlayableCard, RenderToMainTexture, emissionEnabled);
		}
	}

	public virtual void SetCardBackTexture(Texture texture)
	{
	}

	public Texture GetTexture(bool front)
	{
		// Index 0 is the front material and index 1 the back.
		return Renderer.materials[front ? 0 : 1].GetTexture(MainTextureId);
	}

	public void SetEmissionColor(Color color)
	{
		Material.SetColor("_EmissionColor", color);
	}

	public void AssignCopiedRenderTexture(Texture tex, bool emission)
	{
		if (emission)
		{
			// The previous copy is destroyed before the new one replaces it.
			ReleaseTexture(copiedEmissiveTexture);
			copiedEmissiveTexture = tex;
			Material.SetTexture("_EmissionMap", copiedEmissiveTexture);
		}
		else
		{
			ReleaseTexture(copiedMainTexture);
			copiedMainTexture = tex;
			Material.SetTexture(MainTextureId, copiedMainTexture);
		}
	}

	protected void DisableEmission()
	{
		if (blackSquareTexture == null)
		{
			blackSquareTexture = ResourceBank.Get<Texture>("Art/Effects/Square_Black");
		}
		Material.SetTexture("_EmissionMap", blackSquareTexture);
	}

	private void OnDestroy()
	{
		ReleaseTexture(copiedMainTexture);
		ReleaseTexture(copiedEmissiveTexture);
		// The material is destroyed unless PreserveMaterialOnDestroy is set.
		if (Renderer != null && Material != null && !PreserveMaterialOnDestroy)
		{
			Object.Destroy(Material);
		}
	}

	private void ReleaseTexture(Texture tex)
	{
		Object.Destroy(tex);
	}
}
