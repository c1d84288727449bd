/*
 * Data for a whole totem, joining a top piece and a bottom piece. It uses the same stone sounds as
 * the single pieces.
 */
namespace DiskCardGame
{
	public class TotemItemData : ItemData
	{
		public override string PrefabId
		{
			get
			{
				// All totems share one composite prefab; the piece prefabs are spawned inside it
				// by Totem.SetData.
				return "CompositeTotem";
			}
		}

		public TotemItemData()
		{
			this.pickupSoundId = TotemItemData.TOTEM_PICKUP_SOUND;
			this.placedSoundId = TotemItemData.TOTEM_PLACED_SOUND;
			this.examineSoundId = TotemItemData.TOTEM_EXAMINE_SOUND;
		}

		public const string TOTEM_PICKUP_SOUND = "stone_object_up";

		public const string TOTEM_PLACED_SOUND = "stone_object_hit";

		public const string TOTEM_EXAMINE_SOUND = "cardslot_glow";

		public TotemTopData top;

		public TotemBottomData bottom;
	}
}
