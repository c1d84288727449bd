/*
 * Item manager whose saved item list is always a new, empty list.
 */
using System.Collections.Generic;

namespace DiskCardGame;

public class GrimoraItemsManager : ItemsManager
{
	public override List<string> SaveDataItemsList => new List<string>();
}
