/*
 * Lets other code swap the sprite shown as the beast portrait on this face.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class P03AddBeastModFace : ManagedBehaviour
	{
		public void SetBeastPortrait(Sprite s)
		{
			this.beastPortrait.sprite = s;
		}

		[SerializeField]
		private SpriteRenderer beastPortrait;
	}
}
