/*
 * Activating the map replaces MapNodeManager's node list with this map's fast-travel nodes,
 * notifies each one, then unhides them all; deactivating only disables the GameObject.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class HoloFastTravelMap : ManagedBehaviour
	{
		[SerializeField]
		private List<FastTravelNode> nodes;

		public void SetMapActive(bool active)
		{
			gameObject.SetActive(active);
			
			if (active)
			{
				// Clearing first leaves only these nodes registered, so SetNodesHidden touches
				// just them.
				Singleton<MapNodeManager>.Instance.nodes.Clear();

				foreach (FastTravelNode node in nodes)
				{
					Singleton<MapNodeManager>.Instance.nodes.Add(node);
					
					node.OnFastTravelActive();
				}
				
				SetNodesHidden(false);
			}
		}

		private void SetNodesHidden(bool hidden, bool immediate = false)
		{
			Singleton<MapNodeManager>.Instance.nodes.ForEach((MapNode x) =>
			{
				(x as HoloMapNode).SetHidden(hidden, immediate);
			});
		}
	}
}
