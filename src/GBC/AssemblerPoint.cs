/*
 * Belt waypoint that restarts the assembler animation for each arriving rider. A PartsRider is
 * replaced by an instance of its botPrefab, which takes over the parts' belt position and sprite
 * sorting.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class AssemblerPoint : ConveyorBeltPoint
	{
		[SerializeField] private Transform room;
		[SerializeField] private ConveyorBeltMover mover;
		[SerializeField] private AnimatingSprite assemblerAnim;

		public override void OnRiderReachedPoint(ConveyorBeltRider parts)
		{
			assemblerAnim.StartFromBeginning();
			if (parts is PartsRider)
			{
				// The bot receives parts.NextPoint, which is still this point here, because the
				// mover advances NextPoint only after this call returns.
				ConveyorBeltRider bot = Instantiate((parts as PartsRider).botPrefab).GetComponent<ConveyorBeltRider>();
				bot.Initialize(mover, parts.NextPoint, transform.position);
				bot.GetComponent<SpriteRenderer>().sortingLayerName = parts.GetComponent<SpriteRenderer>().sortingLayerName;
				bot.GetComponent<SpriteRenderer>().sortingOrder = parts.GetComponent<SpriteRenderer>().sortingOrder;
				Destroy(parts.gameObject);
			}
			// The chime plays only when the saved Tech temple room matches this room's object
			// name.
			if (SaveData.Data.GetTempleData(CardTemple.Tech).roomId == room.gameObject.name)
			{
				AudioController.Instance.PlaySound2D("toneless_ring", MixerGroup.None, 0.25f, 0f, null, null);
			}
		}
	}
}
