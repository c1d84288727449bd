/*
 * Holds a card displayer and two decal renderers for the beast-card face, exposed read-only so
 * other code can fill them in.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class P03BeastCardFace : ManagedBehaviour
	{
		public P03FaceCardDisplayer CardDisplayer
		{
			get
			{
				return this.cardDisplayer;
			}
		}

		public SpriteRenderer LeftDecal
		{
			get
			{
				return this.leftDecal;
			}
		}

		public SpriteRenderer RightDecal
		{
			get
			{
				return this.rightDecal;
			}
		}

		[SerializeField]
		private P03FaceCardDisplayer cardDisplayer;

		[SerializeField]
		private SpriteRenderer leftDecal;

		[SerializeField]
		private SpriteRenderer rightDecal;
	}
}
