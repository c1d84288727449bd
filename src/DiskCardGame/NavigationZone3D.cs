/*
 * A navigation zone carrying a height offset, per-direction camera pitch offsets and a list of
 * events. OnEnter runs each valid enter event, optionally turns the FirstPersonController toward
 * that event's direction, and then raises Entered. OnLook runs each valid look event whose
 * direction matches the one given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class NavigationZone3D : NavigationZone
	{
		public class ViewOffset
		{
			public LookDirection direction;

			public float verticalOffset;
		}

		public Action Entered;

		public Action Exited;

		public List<NavigationEvent> events = new List<NavigationEvent>();

		public float heightOffset;

		public List<ViewOffset> viewOffsets = new List<ViewOffset>();

		public NavigationRoom3D Room => GetComponentInParent<NavigationRoom3D>();

		public void OnEnter()
		{
			foreach (NavigationEvent @event in events)
			{
				if (ValidEvent(@event) && @event.triggerOnEnter)
				{
					@event.eventToTrigger();
					// With several forcing events, the turns run in list order, so the last one
					// sets the final direction.
					if (@event.forceLookInDirection)
					{
						Singleton<FirstPersonController>.Instance.LookAtDirection(@event.direction);
					}
				}
			}
			if (Entered != null)
			{
				Entered();
			}
		}

		public void OnLook(LookDirection dir)
		{
			foreach (NavigationEvent @event in events)
			{
				if (ValidEvent(@event) && @event.triggerOnLook && @event.direction == dir)
				{
					@event.eventToTrigger();
				}
			}
		}

		private bool ValidEvent(NavigationEvent e)
		{
			if (e != null && !e.disabled)
			{
				return e.eventToTrigger != null;
			}
			return false;
		}
	}
}
