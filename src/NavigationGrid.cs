/*
 * Holds a 3-by-3 matrix of NavigationZone components, edited through Odin. It answers lookups by
 * zone name, gives a zone's coordinates, and finds the active neighbour one cell away in a compass
 * direction. The first index is x, growing east, and the second is y, growing south. Awake
 * publishes the instance for static access, and the last grid to wake is the one published.
 */
using Sirenix.OdinInspector;
using Sirenix.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class NavigationGrid : SerializedMonoBehaviour
{
	public static NavigationGrid instance;
	
	[BoxGroup("Zones")]
	[TableMatrix(HideRowIndices = false, HideColumnIndices = false, SquareCells = true,
		DrawElementMethod = "DrawColoredEnumElement")]
	public NavigationZone[,] zones = new NavigationZone[3, 3];
	[BoxGroup("Zones")]
	public NavigationZone addAreaToGrid;
	
	private void Awake()
	{
		instance = this;
	}

	public NavigationZone GetZoneByName(string name)
	{
		for (int i = 0; i < zones.GetLength(0); i++)
		{
			for (int j = 0; j < zones.GetLength(1); j++)
			{
				// The comparison ignores case and spaces, so "Main Hall" matches "mainhall".
				if (zones[i, j] != null && zones[i,j].gameObject.name.ToLowerInvariant().Replace(" ", "") == name.ToLowerInvariant().Replace(" ", ""))
				{
					return zones[i, j];
				}
			}
		}
		return null;
	}
	
	public int[] GetZoneXY(NavigationZone zone)
	{
		for (int i = 0; i < zones.GetLength(0); i++)
		{
			for (int j = 0; j < zones.GetLength(1); j++)
			{
				if (zones[i, j] == zone)
				{
					// Returns {x, y} for the first match in scan order, or null when the zone is
					// not in the grid.
					return new [] { i, j };
				}
			}
		}

		return null;
	}

	public void InsertZone(NavigationZone zone, int x, int y)
	{
		zones[x, y] = zone;
	}

	public List<NavigationZone> GetAdjacentZones(int x, int y)
	{
		var zonesAdjacent = new List<NavigationZone>();
		for (int i = 0; i < 4; i++)
		{
			// Tries LookDirection values 0 to 3 from the zone at (x, y); directions with no
			// neighbour are skipped.
			var zone = GetZoneInDirection((LookDirection)i, zones[x, y]);
			if (zone != null)
			{
				zonesAdjacent.Add(zone);
			}
		}
		return zonesAdjacent;
	}

	public NavigationZone GetZoneInDirection(LookDirection direction, NavigationZone fromZone)
	{
		int X = 0;
		int Y = 0;

		for (int i = 0; i < zones.GetLength(0); i++)
		{
			for (int j = 0; j < zones.GetLength(1); j++)
			{
				// The last matching cell wins. With no match, the origin stays (0, 0).
				if (zones[i, j] == fromZone)
				{
					X = i;
					Y = j;
				}
			}
		}

		int farmostDirectionX = X;
		int farmostDirectionY = Y;
		switch (direction)
		{
			case LookDirection.North:
				farmostDirectionY -= 1;
				break;
			case LookDirection.East:
				farmostDirectionX += 1;
				break;
			case LookDirection.South:
				farmostDirectionY += 1;
				break;
			case LookDirection.West:
				farmostDirectionX -= 1;
				break;
		}

		// A step off the edge is clamped back onto the starting cell. Example: West from x = 0
		// gives -1, which clamps to 0 and returns the same zone, which the check below turns into
		// null.
		farmostDirectionX = Mathf.Clamp(farmostDirectionX, 0, zones.GetLength(0)-1);
		farmostDirectionY = Mathf.Clamp(farmostDirectionY, 0, zones.GetLength(1)-1);

		var zone = zones[farmostDirectionX, farmostDirectionY];
		// Also null when the neighbour's GameObject is inactive in the hierarchy. An empty cell
		// yields null as well.
		if (zone == fromZone || zone != null && !zone.gameObject.activeInHierarchy)
		{
			return null;
		}

		return zone;
	}
}
