/*
 * Lets the player pick an object off a ShelfInteractable and carry it. The shelf calls AssignShelf
 * when the object is placed on it. Selecting the object with the cursor detaches it from that
 * shelf and hands it to the first-person ItemHolder. Pickup requires a shelf whose prerequisites
 * are met and empty hands. Enabling the object under a shelf parent places it there silently, and
 * disabling it releases the shelf silently.
 */
using System.Collections;
using UnityEngine;

namespace DiskCardGame
{
	public class HoldableInteractable : MainInputInteractable
	{
		[Header("Holdable")]
		[SerializeField]
		private Vector3 holdEulers;

		[SerializeField]
		private Transform holdPoint;

		[SerializeField]
		private Transform basePoint;

		[Header("Audio")]
		[SerializeField]
		private string pickupSoundId;

		[SerializeField]
		protected string placedSoundId;

		[SerializeField]
		private bool randomSound;

		public override CursorType CursorType
		{
			get
			{
				// Shows the pickup cursor only when a pickup is possible, and the blocked cursor
				// when the hands are already full.
				if (Shelf != null && Shelf.PrerequisitesMet)
				{
					if (!(Singleton<FirstPersonController>.Instance.ItemHolder.Holdable == null))
					{
						return CursorType.CannotGrab;
					}
					return CursorType.Pickup;
				}
				return CursorType.Default;
			}
		}

		private ShelfInteractable Shelf { get; set; }

		public Vector3 HoldPosition
		{
			get
			{
				// Returns the hold point's local offset negated, or zero when there is no hold
				// point.
				if (!(holdPoint == null))
				{
					return -holdPoint.localPosition;
				}
				return Vector3.zero;
			}
		}

		public Vector3 BasePosition
		{
			get
			{
				// The shelf uses this world position to align the object. Without a base point it
				// falls back to the object's own position.
				if (!(basePoint == null))
				{
					return basePoint.position;
				}
				return base.transform.position;
			}
		}

		public Vector3 HoldEulers => holdEulers;

		public Vector3 BaseEulers { get; private set; }

		private void Awake()
		{
			// Captured once, so the shelf can restore this rotation each time the object is
			// placed.
			BaseEulers = base.transform.localEulerAngles;
		}

		private void OnEnable()
		{
			// The object must have a parent at this point. Only a ShelfInteractable parent
			// triggers placement.
			ShelfInteractable shelf = base.transform.parent.GetComponent<ShelfInteractable>();
			if (shelf != null)
			{
				shelf.PlaceHoldable(this, playSound: false);
			}
		}

		private void OnDisable()
		{
			TakeFromShelf(playSound: false);
		}

		public void AssignShelf(ShelfInteractable shelf, bool playSound = true)
		{
			Shelf = shelf;
			SetEnabled(enabled: true);
			if (playSound)
			{
				AudioController.Instance.PlaySound3D(placedSoundId, MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, null, null, randomSound ? new AudioParams.Randomization(randomizePitch: true) : null);
			}
		}

		public void PlayPickupSound()
		{
			AudioController.Instance.PlaySound3D(pickupSoundId, MixerGroup.ExplorationSFX, base.transform.position, 1f, 0f, null, null, randomSound ? new AudioParams.Randomization(randomizePitch: true) : null);
		}

		public virtual IEnumerator OnTakenToGameTable()
		{
			yield break;
		}

		private void TakeFromShelf(bool playSound = true)
		{
			if (Shelf != null)
			{
				Shelf.OnHoldableTaken();
				if (playSound)
				{
					PlayPickupSound();
				}
			}
			// Shelf is cleared even when none was set, so the reference never outlives a pickup or
			// a disable.
			Shelf = null;
		}

		protected bool CanPickUp()
		{
			return Shelf != null && Shelf.PrerequisitesMet && Singleton<FirstPersonController>.Instance.ItemHolder.Holdable == null;
		}

		protected override void OnCursorSelectStart()
		{
			if (CanPickUp())
			{
				// The shelf is released first, then the holder takes the object. This interactable
				// stays disabled while carried, so it cannot be selected again.
				TakeFromShelf();
				Singleton<FirstPersonController>.Instance.ItemHolder.PickUpHoldable(this);
				SetEnabled(enabled: false);
			}
		}
	}
}
