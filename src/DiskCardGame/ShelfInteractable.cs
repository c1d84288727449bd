/*
 * A shelf slot that holds one HoldableInteractable at a time. While empty, it stays enabled and
 * accepts the carried item on select. Placing an item disables the shelf until OnHoldableTaken
 * clears it and raises HoldableTaken. When exclusiveHoldables is non-empty, it limits which items
 * the shelf accepts.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class ShelfInteractable : CabinInteractable
	{
		public Action HoldableTaken;

		[Title("Shelf", null, TitleAlignments.Left, true, true)]
		[SerializeField]
		private List<HoldableInteractable> exclusiveHoldables = new List<HoldableInteractable>();

		public HoldableInteractable CurrentHoldable { get; set; }

		public override CursorType CursorType
		{
			get
			{
				if (!HoldableCanBePlaced(Singleton<FirstPersonController>.Instance.ItemHolder.Holdable))
				{
					return CursorType.Default;
				}
				return CursorType.Place;
			}
		}

		public void OnHoldableTaken()
		{
			CurrentHoldable = null;
			SetEnabled(enabled: true);
			HoldableTaken?.Invoke();
		}

		public void TryPlaceHoldable(HoldableInteractable holdable)
		{
			if (HoldableCanBePlaced(holdable))
			{
				PlaceHoldable(holdable);
			}
		}

		public void PlaceHoldable(HoldableInteractable holdable, bool playSound = true)
		{
			SetEnabled(enabled: false);
			holdable.transform.SetParent(base.transform);
			holdable.transform.localEulerAngles = holdable.BaseEulers;
			// The local position is the offset from the item's base point to its pivot, measured
			// in world space after reparenting. Reparenting keeps the world position, so that
			// offset is unchanged. With no base point the offset is zero, which puts the pivot at
			// the shelf's origin.
			holdable.transform.localPosition = holdable.transform.position - holdable.BasePosition;
			CurrentHoldable = holdable;
			CurrentHoldable.AssignShelf(this, playSound);
			Singleton<FirstPersonController>.Instance.ItemHolder.OnPlacedHoldable(holdable);
		}

		private bool HoldableCanBePlaced(HoldableInteractable holdable)
		{
			if (PrerequisitesMet && holdable != null)
			{
				// An empty exclusive list means any item fits.
				if (exclusiveHoldables.Count != 0)
				{
					return exclusiveHoldables.Contains(holdable);
				}
				return true;
			}
			return false;
		}

		protected override bool CanEnable()
		{
			// Keeps the shelf from being re-enabled while it is occupied.
			return CurrentHoldable == null;
		}

		protected override void OnCursorSelectStart()
		{
			if (CurrentHoldable == null)
			{
				TryPlaceHoldable(Singleton<FirstPersonController>.Instance.ItemHolder.Holdable);
			}
		}
	}
}
