/*
 * Clickable 2D UI element that rests at a start position and, while selected, drifts toward a
 * point orbiting above it. Every managed update moves it toward targetPosition using unscaled
 * time, so it keeps moving while the time scale is zero. Selection raises its sorting order by
 * five and calls SetEnabled(false). Clicks reach OnSelected only when it is slotted or back at
 * rest, and subclasses react through OnSelected and OnUnslotted.
 */
using DiskCardGame;
using UnityEngine;
using UnityEngine.Rendering;

namespace DiskCardGame
{
	public class SlottableUIElement : MainInputInteractable
	{
		[SerializeField]
		private float raiseAmount = 0.2f;

		[SerializeField]
		private float rotationRadius = 0.05f;

		private bool selected;

		private Vector2 targetPosition;

		private const float MOVE_SPEED = 1f;

		private Vector2 rotationCenter = Vector2.zero;

		private float rotationAngle;

		private const float ROTATE_SPEED = 2f;

		protected int defaultSortOrder;

		public override CursorType CursorType
		{
			get
			{
				if (!Slotted)
				{
					return CursorType.Default;
				}
				return CursorType.Pickup;
			}
		}

		protected override bool CollisionIs2D => true;

		public bool Slotted { get; set; }

		public Vector2 StartPosition { get; private set; }

		protected virtual void Awake()
		{
			InitializePosition(base.transform.localPosition);
			defaultSortOrder = GetSortingOrder();
		}

		public override void ManagedUpdate()
		{
			if (selected)
			{
				rotationAngle += ROTATE_SPEED * Time.unscaledDeltaTime;
				// The orbit is an ellipse half as wide as it is tall. With the angle starting at
				// pi, the first target lies straight below the center: 0.2 - 0.05 = 0.15 above the
				// start with default values.
				Vector2 orbitOffset = new Vector2(Mathf.Sin(rotationAngle) * 0.5f, Mathf.Cos(rotationAngle)) * rotationRadius;
				targetPosition = rotationCenter + orbitOffset;
			}
			// MoveTowards caps each step at MOVE_SPEED units per second, so the element trails its
			// moving target instead of snapping to it.
			base.transform.localPosition = Vector2.MoveTowards(base.transform.localPosition, targetPosition, Time.unscaledDeltaTime * MOVE_SPEED);
		}

		public void SetSelected(bool selected)
		{
			this.selected = selected;
			SetEnabled(!selected);
			// Resetting the angle makes every selection start from the same point on the orbit.
			rotationAngle = Mathf.PI;
			SetSortingOrder(selected ? (defaultSortOrder + 5) : defaultSortOrder);
			if (!selected)
			{
				// On deselect the target goes back to StartPosition; while selected, ManagedUpdate
				// overwrites it every frame.
				targetPosition = StartPosition;
			}
		}

		public void Unslot()
		{
			Slotted = false;
			SetEnabled(enabled: false);
			OnUnslotted();
		}

		protected void InitializePosition(Vector2 position)
		{
			// Setting both the rest and target positions keeps a reinitialized element in place
			// instead of sliding back to the old spot.
			StartPosition = (targetPosition = position);
			// The orbit is centered raiseAmount above the rest position.
			rotationCenter = StartPosition + Vector2.up * raiseAmount;
		}

		protected override void OnCursorSelectEnd()
		{
			// A distance under 0.01 means an unslotted element is at rest; while it is still
			// moving, the click is ignored.
			if (Slotted || Vector2.Distance(base.transform.localPosition, StartPosition) < 0.01f)
			{
				OnSelected();
			}
		}

		protected override void OnCursorDrag()
		{
			// Dragging is handled like a release, so it triggers OnSelected under the same rule.
			OnCursorSelectEnd();
		}

		protected virtual int GetSortingOrder()
		{
			SortingGroup sortingGroup = GetComponent<SortingGroup>();
			if (sortingGroup != null)
			{
				return sortingGroup.sortingOrder;
			}
			// Without a SortingGroup, the element needs a SpriteRenderer on the same object.
			return GetComponent<SpriteRenderer>().sortingOrder;
		}

		protected virtual void SetSortingOrder(int sortingOrder)
		{
			SortingGroup sortingGroup = GetComponent<SortingGroup>();
			if (sortingGroup != null)
			{
				sortingGroup.sortingOrder = sortingOrder;
			}
			else
			{
				GetComponent<SpriteRenderer>().sortingOrder = sortingOrder;
			}
		}

		protected virtual void OnSelected()
		{
		}

		protected virtual void OnUnslotted()
		{
		}
	}
}
