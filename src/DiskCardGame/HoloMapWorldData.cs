/*
 * A world asset holding a grid of areas, 3 by 3 by default, and the world's card choices. Each
 * cell can hold an area prefab and a link to another world. Both lookups scan x-major and return
 * the first matching cell as {x, y}, or null if none matches. With several matches, the lowest x
 * wins, then the lowest y.
 */
using Sirenix.OdinInspector;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	[CreateAssetMenu(fileName = "HoloMapWorld", menuName = "Map/HoloMapWorld", order = 1)]
	public class HoloMapWorldData : SerializedScriptableObject
	{
		[Title("Displayed Info", null, TitleAlignments.Left, true, true)]
		public string displayedName;

		[BoxGroup("Add Area", true, false, 0)]
		public GameObject addPrefabToGrid = null;
		[BoxGroup("Add Area", true, false, 0)]
		public HoloMapWorldData addWorldTransition = null;

		public string Id
		{
			get
			{
				// The id is the asset name, so renaming the asset changes the id that checkpoint
				// checks compare against.
				return base.name;
			}
		}

		public int[] GetCoordsOfWorldTransition(HoloMapWorldData world)
		{
			for (int x = 0; x < this.areas.GetLength(0); x++)
			{
				for (int y = 0; y < this.areas.GetLength(1); y++)
				{
					if (this.areas[x,y] != null && this.areas[x,y].worldTransition == world)
					{
						return new []{ x, y };
					}
				}
			}

			return null;
		}

		public int[] GetCoordsOfWaypoint()
		{
			for (int x = 0; x < this.areas.GetLength(0); x++)
			{
				for (int y = 0; y < this.areas.GetLength(1); y++)
				{
					if (this.areas[x, y] != null && this.areas[x, y].prefab != null &&
						this.areas[x, y].prefab.GetComponent<HoloMapArea>().HasWaypoint)
					{
						return new[] { x, y };
					}
				}
			}

			return null;
		}


		[TableMatrix(HideColumnIndices=false, HideRowIndices=false, DrawElementMethod="DrawColoredEnumElement", SquareCells=true)]
		public AreaData[,] areas = new AreaData[3, 3];

		[Title("Card Choices", null, TitleAlignments.Left, true, true)]
		public List<CardInfo> worldSpecificCardChoices = new List<CardInfo>();

		public class AreaData
		{
			public GameObject prefab;
			public HoloMapWorldData worldTransition;
		}
	}
}
