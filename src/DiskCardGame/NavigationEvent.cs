/*
 * Describes one zone event: its action, whether it fires on enter or look, its direction, and a
 * disabled flag.
 */
using System;
using UnityEngine;

namespace DiskCardGame
{
	public class NavigationEvent
	{
		public bool triggerOnEnter;

		public bool triggerOnLook;

		public bool forceLookInDirection;

		public LookDirection direction;

		public Action eventToTrigger;

		[HideInInspector]
		public bool disabled;
	}
}
