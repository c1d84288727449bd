/*
 * Lets a paper card draw through either a bendable skinned renderer or the rigid renderer on the
 * same object. The bendable flag decides which Renderer and Material the base class works with.
 * Awake falls back to rigid when no bendable renderer is assigned. SetBendable switches between
 * the two modes, carrying the material across and reapplying tiling.
 */
using UnityEngine;

namespace DiskCardGame;

public class PaperRenderStatsLayer : RenderStatsLayer
{
	[SerializeField]
	protected Renderer bendableCardRenderer;

	protected bool bendable = true;

	public override Renderer Renderer
	{
		get
		{
			if (!bendable)
			{
				return RigidRenderer;
			}
			return bendableCardRenderer;
		}
	}

	public override Material Material
	{
		get
		{
			if (bendable)
			{
				// Index 0 is the front material of the bendable mesh.
				return bendableCardRenderer.materials[0];
			}
			return Renderer.material;
		}
		set
		{
			if (bendable)
			{
				AssignMaterialToBendableMesh(value);
			}
			else
			{
				Renderer.material = value;
			}
		}
	}

	private void Awake()
	{
		if (bendableCardRenderer == null)
		{
			bendable = false;
		}
	}

	public override void SetCardBackTexture(Texture texture)
	{
		// The second material is the card back, so renderers with a single material are left
		// untouched.
		if (Renderer.materials.Length > 1)
		{
			Renderer.materials[1].SetTexture("_MainTex", texture);
		}
	}

	public void SetBendable(bool bendable)
	{
		if (bendableCardRenderer != null)
		{
			bendableCardRenderer.enabled = bendable;
		}
		// Exactly one of the two renderers ends up enabled.
		RigidRenderer.enabled = !bendable;
		if (bendable)
		{
			// The rigid renderer's material moves onto the bendable mesh, and every
			// SetMaterialTiling component then re-tiles it. Going the other way resets scale to 1
			// and offset to 0.
			AssignMaterialToBendableMesh(RigidRenderer.material);
			UpdateTilingOnBendableMesh();
		}
		else
		{
			RigidRenderer.material = bendableCardRenderer.materials[0];
			RigidRenderer.material.mainTextureScale = Vector2.one;
			RigidRenderer.material.mainTextureOffset = Vector2.zero;
		}
		this.bendable = bendable;
	}

	public void AssignMaterialToBendableMesh(Material mat, int materialIndex = 0)
	{
		// Renderer.materials hands back a copy of the array, so it is edited and then written
		// back.
		Material[] materials = bendableCardRenderer.materials;
		materials[materialIndex] = mat;
		bendableCardRenderer.materials = materials;
		UpdateTilingOnBendableMesh();
	}

	private void UpdateTilingOnBendableMesh()
	{
		SetMaterialTiling[] components = bendableCardRenderer.GetComponents<SetMaterialTiling>();
		foreach (SetMaterialTiling setMaterialTiling in components)
		{
			setMaterialTiling.SetTiling();
		}
	}
}
