/*
 * Bloodstain pickup node that pays out the stored currency and never reports itself completed.
 */
using System.Collections;

namespace DiskCardGame
{
	public class HoloMapBloodstainInteractable : HoloMapGainCurrencyNode
	{
		public override bool Completed
		{
			get
			{
				return false;
			}
		}

		public override CursorType CursorType
		{
			get
			{
				return CursorType.Pickup;
			}
		}

		protected override IEnumerator PickupSequence()
		{
			// The amount is taken from the save before the base pickup runs.
			amount = Part3SaveData.Data.bloodstainCurrency;
			yield return base.PickupSequence();
			Part3SaveData.Data.OnRetrieveBloodstain();
			yield break;
		}
	}
}
