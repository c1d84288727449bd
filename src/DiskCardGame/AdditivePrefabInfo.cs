/*
 * Pairs an ability or stat icon with an extra prefab for its rulebook page.
 */
using System;
using UnityEngine;

namespace DiskCardGame;

[Serializable]
public class AdditivePrefabInfo
{
	public Ability ability;

	public SpecialStatIcon statIcon;

	public GameObject prefab;
}
