/*
 * Builds a figurine from three swappable parts: head, arms and body. Each part is looked up by
 * type in a serialized list that supplies a material, meshes and a local offset. At Start, the
 * part types come from the player's avatar save data or from fixed inspector values. The three
 * materials can then be given a scattering colour, a main colour and a smoothness. Generate sets
 * the arms through SetArms and then the head and body, so the arms can also be swapped alone.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame
{
	public class CompositeFigurine : ManagedBehaviour
	{
		public static CompositeFigurine.FigurineType RandomType()
		{
			// Integer Range excludes its upper bound, so the result is one of the eight real types
			// and never NUM_FIGURINES.
			return (CompositeFigurine.FigurineType)UnityEngine.Random.Range(0, 8);
		}

		private void Start()
		{
			// generateAsPlayer takes priority over selfGenerateOnStart. With neither set, no parts
			// are assigned here, and the material settings below apply to whatever materials the
			// renderers already have.
			if (this.generateAsPlayer)
			{
				this.Generate(SaveManager.SaveFile.AvatarHead, SaveManager.SaveFile.AvatarArms, SaveManager.SaveFile.AvatarBody);
			}
			else if (this.selfGenerateOnStart)
			{
				this.Generate(this.definedHead, this.definedArms, this.definedBody);
			}
			// A scattering colour with zero alpha leaves the effect off.
			if (this.diffuseScatteringColor.a > 0f)
			{
				// Reading Renderer.material gives each renderer its own material instance, so
				// these settings do not change the shared material asset.
				this.headRenderer.material.SetColor("_DiffuseScatteringColor", this.diffuseScatteringColor);
				this.armsRenderer.material.SetColor("_DiffuseScatteringColor", this.diffuseScatteringColor);
				this.bodyRenderer.material.SetColor("_DiffuseScatteringColor", this.diffuseScatteringColor);
				this.headRenderer.material.SetFloat("_DiffuseScatter", 1f);
				this.armsRenderer.material.SetFloat("_DiffuseScatter", 1f);
				this.bodyRenderer.material.SetFloat("_DiffuseScatter", 1f);
			}
			if (this.setMatColor)
			{
				this.headRenderer.material.color = this.materialMainColor;
				this.armsRenderer.material.color = this.materialMainColor;
				this.bodyRenderer.material.color = this.materialMainColor;
			}
			if (this.setMatSmoothness)
			{
				this.headRenderer.material.SetFloat("_Glossiness", this.materialSmoothness);
				this.armsRenderer.material.SetFloat("_Glossiness", this.materialSmoothness);
				this.bodyRenderer.material.SetFloat("_Glossiness", this.materialSmoothness);
			}
		}

		public void Generate(CompositeFigurine.FigurineType headType, CompositeFigurine.FigurineType armsType, CompositeFigurine.FigurineType bodyType)
		{
			this.SetArms(armsType);
			// List.Find returns null when no entry has the type, so every type passed in must have
			// an entry in figurines.
			CompositeFigurine.FigurineData headData = this.figurines.Find((CompositeFigurine.FigurineData x) => x.type == headType);
			CompositeFigurine.FigurineData bodyData = this.figurines.Find((CompositeFigurine.FigurineData x) => x.type == bodyType);
			this.headRenderer.material = headData.material;
			// Each part reads only its own mesh field, so one entry can supply the head, arms and
			// body meshes for its type.
			this.headRenderer.transform.localPosition = headData.pivotOffset;
			this.headFilter.mesh = headData.headMesh;
			this.bodyRenderer.material = bodyData.material;
			this.bodyRenderer.transform.localPosition = bodyData.pivotOffset;
			this.bodyFilter.mesh = bodyData.bodyMesh;
		}

		public void SetArms(CompositeFigurine.FigurineType armsType)
		{
			CompositeFigurine.FigurineData figurineData = this.figurines.Find((CompositeFigurine.FigurineData x) => x.type == armsType);
			this.armsRenderer.material = figurineData.material;
			this.armsRenderer.transform.localPosition = figurineData.pivotOffset;
			this.armsFilter.mesh = figurineData.armsMesh;
		}

		[SerializeField]
		private List<CompositeFigurine.FigurineData> figurines;

		[SerializeField]
		private bool setMatColor;

		[SerializeField]
		[ShowIf("setMatColor", true)]
		private Color materialMainColor;

		[SerializeField]
		private Color diffuseScatteringColor;

		[SerializeField]
		private bool setMatSmoothness;

		[SerializeField]
		[ShowIf("setMatSmoothness", true)]
		private float materialSmoothness;

		[Header("References")]
		[SerializeField]
		private Renderer headRenderer;

		[SerializeField]
		private MeshFilter headFilter;

		[SerializeField]
		private Renderer bodyRenderer;

		[SerializeField]
		private MeshFilter bodyFilter;

		[SerializeField]
		private Renderer armsRenderer;

		[SerializeField]
		private MeshFilter armsFilter;

		[Header("Generation")]
		[SerializeField]
		private bool generateAsPlayer;

		[SerializeField]
		private bool selfGenerateOnStart;

		[SerializeField]
		[ShowIf("selfGenerateOnStart", true)]
		private CompositeFigurine.FigurineType definedHead;

		[SerializeField]
		[ShowIf("selfGenerateOnStart", true)]
		private CompositeFigurine.FigurineType definedArms;

		[SerializeField]
		[ShowIf("selfGenerateOnStart", true)]
		private CompositeFigurine.FigurineType definedBody;

		/// <summary>
		/// NUM_FIGURINES counts the real types and is not itself a figurine.
		/// </summary>
		public enum FigurineType
		{
			SettlerMan,
			SettlerWoman,
			Chief,
			Wildling,
			Prospector,
			Enchantress,
			Gravedigger,
			Robot,
			NUM_FIGURINES
		}

		[Serializable]
		public class FigurineData
		{
			public CompositeFigurine.FigurineType type;

			public Material material;

			public Mesh headMesh;

			public Mesh armsMesh;

			public Mesh bodyMesh;

			/// <summary>
			/// The local position given to the part renderer's transform.
			/// </summary>
			public Vector3 pivotOffset;
		}
	}
}
