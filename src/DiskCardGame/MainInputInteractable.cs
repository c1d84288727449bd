/*
 * Main-click interactable that turns cursor events into delegate callbacks and subclass hooks, and
 * can forward them to enabled MainInputInteractable ancestors. Enter, exit, select start and
 * select end each invoke their delegate first, then the hook, then the parents when the matching
 * Trigger flag is overridden to true. Stay and drag-off have no delegate.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame;

public class MainInputInteractable : InteractableBase
{
	/// <summary>
	/// Each delegate receives the interactable itself, so one handler can serve several objects.
	/// </summary>
	public Action<MainInputInteractable> CursorEntered { get; set; }

	public Action<MainInputInteractable> CursorExited { get; set; }

	public Action<MainInputInteractable> CursorSelectStarted { get; set; }

	public Action<MainInputInteractable> CursorSelectEnded { get; set; }

	public List<MainInputInteractable> ParentInteractables
	{
		get
		{
			// GetComponentsInParent also returns this object's own component, so it is removed;
			// the list is rebuilt on every access.
			List<MainInputInteractable> parents = new List<MainInputInteractable>();
			parents.AddRange(GetComponentsInParent<MainInputInteractable>());
			parents.Remove(this);
			return parents;
		}
	}

	protected virtual bool TriggerParentCursorEnter => false;

	protected virtual bool TriggerParentCursorExit => false;

	protected virtual bool TriggerParentSelectStart => false;

	protected virtual bool TriggerParentSelectEnd => false;

	public sealed override void CursorEnter()
	{
		if (CursorEntered != null)
		{
			CursorEntered(this);
		}
		OnCursorEnter();
		if (TriggerParentCursorEnter)
		{
			// Disabled parents are skipped, and every ancestor is included, not only the nearest.
			foreach (MainInputInteractable parentInteractable in ParentInteractables)
			{
				if (parentInteractable.Enabled)
				{
					parentInteractable.CursorEnter();
				}
			}
		}
	}

	public sealed override void CursorStay()
	{
		OnCursorStay();
		if (!TriggerParentCursorExit)
		{
			return;
		}
		foreach (MainInputInteractable parentInteractable in ParentInteractables)
		{
			if (parentInteractable.Enabled)
			{
				parentInteractable.CursorStay();
			}
		}
	}

	public sealed override void CursorExit()
	{
		if (CursorExited != null)
		{
			CursorExited(this);
		}
		OnCursorExit();
		if (TriggerParentCursorExit)
		{
			foreach (MainInputInteractable parentInteractable in ParentInteractables)
			{
				if (parentInteractable.Enabled)
				{
					parentInteractable.CursorExit();
				}
			}
		}
	}

	/// <summary>
	/// InteractionCursor sends this when the cursor leaves the object while Select is still held on
	/// it.
	/// </summary>
	public sealed override void CursorDragOff()
	{
		OnCursorDrag();
	}

	public void CursorSelectStart()
	{
		if (CursorSelectStarted != null)
		{
			CursorSelectStarted(this);
		}
		OnCursorSelectStart();
		if (!TriggerParentSelectStart)
		{
			return;
		}
		foreach (MainInputInteractable parentInteractable in ParentInteractables)
		{
			if (parentInteractable.Enabled)
			{
				parentInteractable.CursorSelectStart();
			}
		}
	}

	public void CursorSelectEnd()
	{
		if (CursorSelectEnded != null)
		{
			CursorSelectEnded(this);
		}
		OnCursorSelectEnd();
		if (!TriggerParentSelectEnd)
		{
			return;
		}
		foreach (MainInputInteractable parentInteractable in ParentInteractables)
		{
			if (parentInteractable.Enabled)
			{
				parentInteractable.CursorSelectEnd();
			}
		}
	}

	/// <summary>
	/// Only the four delegates are cleared; the hooks are left untouched.
	/// </summary>
	public override void ClearDelegates()
	{
		CursorEntered = null;
		CursorExited = null;
		CursorSelectStarted = null;
		CursorSelectEnded = null;
	}

	protected virtual void OnCursorEnter()
	{
	}

	protected virtual void OnCursorStay()
	{
	}

	protected virtual void OnCursorExit()
	{
	}

	protected virtual void OnCursorSelectStart()
	{
	}

	protected virtual void OnCursorSelectEnd()
	{
	}

	protected virtual void OnCursorDrag()
	{
	}
}
