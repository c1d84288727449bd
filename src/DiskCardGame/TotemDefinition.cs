/*
 * Serializable tribe-and-ability pair that MakeTop and MakeBottom turn into a pair of totem
 * pieces.
 */
using System;

namespace DiskCardGame
{
	[Serializable]
	public class TotemDefinition
	{
		public TotemTopData MakeTop()
		{
			return new TotemTopData(this.tribe);
		}

		public TotemBottomData MakeBottom()
		{
			// Every bottom made here uses the CardGainAbility effect.
			return new TotemBottomData
			{
				effect = TotemEffect.CardGainAbility,
				effectParams = new TotemBottomData.EffectParameters
				{
					ability = this.ability
				}
			};
		}

		public Tribe tribe;

		public Ability ability;
	}
}
