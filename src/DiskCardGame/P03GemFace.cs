/*
 * Shows a gem on the face by picking the material at the gem type's enum value.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class P03GemFace : ManagedBehaviour
	{
		public void SetGem(GemType gem)
		{
			this.gemRenderer.material = this.gemMats[(int)gem];
		}

		[SerializeField]
		private Renderer gemRenderer;

		[SerializeField]
		private List<Material> gemMats;
	}
}
