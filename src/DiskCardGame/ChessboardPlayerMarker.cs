/*
 * The chessboard player marker. It turns direction or look button presses into moves to the
 * neighbouring node, but only while it is visible and neither nodes nor game flow are moving.
 */
using UnityEngine;

namespace DiskCardGame
{
	public class ChessboardPlayerMarker : PlayerMarker
	{
		public override void ManagedUpdate()
		{
			if (!this.Hidden && !Singleton<MapNodeManager>.Instance.MovingNodes && !Singleton<GameFlowManager>.Instance.Transitioning)
			{
				// The four checks are not else-if, so every pressed direction in a frame calls
				// MoveToZone.
				if (InputButtons.GetButtonDown(Button.DirLeft) || InputButtons.GetButtonDown(Button.LookLeft))
				{
					this.MoveToZone(LookDirection.West);
				}
				if (InputButtons.GetButtonDown(Button.DirRight) || InputButtons.GetButtonDown(Button.LookRight))
				{
					this.MoveToZone(LookDirection.East);
				}
				if (InputButtons.GetButtonDown(Button.DirUp) || InputButtons.GetButtonDown(Button.LookUp))
				{
					this.MoveToZone(LookDirection.North);
				}
				if (InputButtons.GetButtonDown(Button.DirDown) || InputButtons.GetButtonDown(Button.LookDown))
				{
					this.MoveToZone(LookDirection.South);
				}
			}
		}

		private void MoveToZone(LookDirection dir)
		{
			NavigationZone zoneInDirection = ChessboardNavGrid.instance.GetZoneInDirection(dir, Singleton<MapNodeManager>.Instance.ActiveNode.GetComponent<NavigationZone>());
			// Only nodes whose collider is enabled are selected. The move goes through
			// CursorSelectEnd, the same path as a click, so a piece on that node is interacted
			// with instead.
			if (zoneInDirection != null && zoneInDirection.GetComponent<Collider>().enabled)
			{
				zoneInDirection.GetComponent<MapNode>().CursorSelectEnd();
			}
		}
	}
}
