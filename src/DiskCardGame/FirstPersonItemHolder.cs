/*
 * Keeps one HoldableInteractable in front of the first-person camera. PickUpHoldable moves the
 * item's Default-layer objects to FirstPersonLighting and parents the item to heldItemParent at
 * its own hold pose. OnPlacedHoldable moves them back and clears the reference only if that item
 * was held, and DestroyHoldable destroys and clears it.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class FirstPersonItemHolder : ManagedBehaviour
	{
		[SerializeField]
		private Transform heldItemParent;

		private const string FIRST_PERSON_LIT_LAYER = "FirstPersonLighting";

		public HoldableInteractable Holdable { get; set; }

		public static void SetObjectFirstPersonLit(GameObject obj, bool firstPersonLit)
		{
			Transform[] allTransforms = obj.GetComponentsInChildren<Transform>();
			foreach (Transform child in allTransforms)
			{
				// Only objects on Default or FirstPersonLighting are switched; children on any
				// other layer keep their layer both ways.
				if (child.gameObject.layer == LayerMask.NameToLayer("Default") && firstPersonLit)
				{
					child.gameObject.layer = LayerMask.NameToLayer("FirstPersonLighting");
				}
				else if (LayerMask.LayerToName(child.gameObject.layer) == "FirstPersonLighting" && !firstPersonLit)
				{
					child.gameObject.layer = LayerMask.NameToLayer("Default");
				}
			}
		}

		public bool HoldableNameMatches(string name)
		{
			if (Holdable != null)
			{
				// The object name is lower-cased before the substring test, so an argument with
				// capitals such as "Key" never matches.
				return Holdable.name.ToLowerInvariant().Contains(name);
			}
			return false;
		}

		public void PickUpHoldable(HoldableInteractable holdable)
		{
			SetObjectFirstPersonLit(holdable.gameObject, firstPersonLit: true);
			Holdable = holdable;
			holdable.transform.SetParent(heldItemParent);
			holdable.transform.localPosition = holdable.HoldPosition;
			holdable.transform.localEulerAngles = holdable.HoldEulers;
		}

		public void DestroyHoldable()
		{
			Object.Destroy(Holdable.gameObject);
			Holdable = null;
		}

		public void OnPlacedHoldable(HoldableInteractable holdable)
		{
			SetObjectFirstPersonLit(holdable.gameObject, firstPersonLit: false);
			if (Holdable == holdable)
			{
				Holdable = null;
			}
		}
	}
}
