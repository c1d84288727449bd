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
			// When the prerequisites are not met, the base cursor is shown instead of the
			// configured one.
			if (!PrerequisitesMet)
			{
				return base.CursorType;
			}
			return cursorType;
		}
	}

	/// <summary>
	/// This is true only when both the current zone and the look direction are listed. An empty
	/// list means it is never met.
	/// </summary>
	public bool PrerequisitesMet
	{
		get
		{
			bool num = interactableFromZones.Contains((NavigationZone)Singleton<FirstPersonController>.Instance.CurrentZone);
			bool flag = interactableFromDirections.Contains(Singleton<FirstPersonController>.Instance.LookDirection);
			return num && flag;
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
