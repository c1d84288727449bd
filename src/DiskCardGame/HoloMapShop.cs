/*
 * On start, grounds the drone of every special node whose world has no reached checkpoint, and
 * hides that node and its flying drone. The four lists are read in parallel: entry i of each drone
 * and node list belongs to specialNodeWorlds[i].
 */
using UnityEngine;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using System;

namespace DiskCardGame
{
	public class HoloMapShop : ManagedBehaviour
	{
		[SerializeField] private List<Transform> specialNodeDrones;
		[SerializeField] private List<Transform> specialNodeDronesGrounded;
		[SerializeField] private List<Transform> specialNodes;
		[SerializeField] private List<HoloMapWorldData> specialNodeWorlds;

		private void Start()
		{
			// ground the drones of special nodes whose world hasn't been reached yet
			for (int i=0; i<specialNodeWorlds.Count; i++)
			{
				// A world's Id is its asset name, so this matches checkpoint ids saved under that
				// name.
				if (!Part3SaveData.Data.reachedCheckpoints.Contains(specialNodeWorlds[i].Id))
				{
					specialNodeDronesGrounded[i].gameObject.SetActive(true);

					specialNodeDrones[i].gameObject.SetActive(false);
					specialNodes[i].gameObject.SetActive(false);
				}
			}
		}
	}
}
