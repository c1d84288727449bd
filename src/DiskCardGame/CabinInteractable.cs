/*
 * Picks the cursor shown for a cabin interactable from where the player stands and looks. The
 * custom cursor appears only when the first-person controller's current zone and look direction
 * are both in the configured lists; otherwise the base cursor is used.
 */
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

public class CabinInteractable : MainInputInteractable
{
	public override CursorType CursorType
	{
		get
		{
			if (!PrerequisitesMet)
			{
				return base.CursorType;
			}
			return cursorType;
		}
	}

	public bool PrerequisitesMet
	{
		get
		{
			// If either list is empty, the prerequisites are never met.
			bool inAllowedZone = interactableFromZones.Contains(Singleton<FirstPersonController>.Instance.CurrentZone);
			bool facingAllowedDirection = interactableFromDirections.Contains(Singleton<FirstPersonController>.Instance.LookDirection);
			return inAllowedZone && facingAllowedDirection;
		}
	}

	[SerializeField]
	private CursorType cursorType;

	[Title("Prerequisites", null, TitleAlignments.Left, true, true)]
	[SerializeField]
	private List<LookDirection> interactableFromDirections = new List<LookDirection>();

	[SerializeField]
	private List<NavigationZone> interactableFromZones = new List<NavigationZone>();
}
