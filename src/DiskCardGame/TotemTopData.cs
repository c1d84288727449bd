/*
 * Data for a totem top piece. The tribe in prerequisites sets both its prefab and which drawn
 * cards trigger the totem.
 */
namespace DiskCardGame
{
	public class TotemTopData : ItemData
	{
		public override string PrefabId
		{
			get
			{
				return "TotemPieces/TotemTop_" + this.prerequisites.tribe.ToString();
			}
		}

		public TotemTopData()
		{
			this.pickupSoundId = "stone_object_up";
			this.placedSoundId = "stone_object_hit";
			this.examineSoundId = "cardslot_glow";
		}

		/// <summary>
		/// This constructor sets only the tribe, not the sound ids.
		/// </summary>
		public TotemTopData(Tribe trait)
		{
			this.prerequisites = new TotemTopData.TriggerCardPrerequisites();
			this.prerequisites.tribe = trait;
		}

		public TotemTopData.TriggerCardPrerequisites prerequisites;

		public class TriggerCardPrerequisites
		{
			public Tribe tribe;
		}
	}
}
