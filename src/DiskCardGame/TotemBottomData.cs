/*
 * Data for a totem bottom piece. The effect picks both the prefab and the receiver class, and
 * effectParams carries the ability the totem grants.
 */
namespace DiskCardGame
{
	public class TotemBottomData : ItemData
	{
		public override string PrefabId
		{
			get
			{
				return "TotemPieces/TotemBottom_" + this.effect.ToString();
			}
		}

		public TotemBottomData()
		{
			this.pickupSoundId = "stone_object_up";
			this.placedSoundId = "stone_object_hit";
			this.examineSoundId = "cardslot_glow";
		}

		public TotemBottomData(Ability ability)
		{
			// This constructor fills only the ability; the effect keeps its default value.
			this.effectParams = new TotemBottomData.EffectParameters();
			this.effectParams.ability = ability;
		}

		public bool AbilityMatches(TotemBottomData other)
		{
			TotemBottomData.EffectParameters effectParameters = other.effectParams;
			// Returns false whenever the other bottom grants Ability.None, so two empty bottoms
			// never match.
			return effectParameters.ability != Ability.None && effectParameters.ability == this.effectParams.ability;
		}

		public TotemEffect effect;

		public TotemBottomData.EffectParameters effectParams;

		public class EffectParameters
		{
			public Ability ability;
		}
	}
}
