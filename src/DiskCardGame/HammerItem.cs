using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// The Part 3 hammer: destroys one of the player's own cards to make space.
	/// </summary>
	public class HammerItem : TargetSlotItem
	{
		protected override string FirstPersonPrefabId
		{
			get
			{
				return "FirstPersonHammer";
			}
		}

		protected override Vector3 FirstPersonItemPos
		{
			get
			{
				return new Vector3(0f, -1f, 2.5f);
			}
		}

		protected override Vector3 FirstPersonItemEulers
		{
			get
			{
				return new Vector3(-60f, 0f, 0f);
			}
		}

		protected override View SelectionView
		{
			get
			{
				return View.Board;
			}
		}

		protected override CursorType SelectionCursorType
		{
			get
			{
				return CursorType.Hammer;
			}
		}

		protected override IEnumerator OnValidTargetSelected(CardSlot target, GameObject firstPersonItem)
		{
			yield return target.Card.TakeDamage(100, null);
			yield break;
		}

		protected override List<CardSlot> GetAllTargets()
		{
			return Singleton<BoardManager>.Instance.PlayerSlotsCopy;
		}

		protected override List<CardSlot> GetValidTargets()
		{
			List<CardSlot> list = Singleton<BoardManager>.Instance.PlayerSlotsCopy;
			// Only slots that hold a card can be hammered. An empty result blocks activation.
			list.RemoveAll((CardSlot x) => x.Card == null);
			return list;
		}

	}
}
