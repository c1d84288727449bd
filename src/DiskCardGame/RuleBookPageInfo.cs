/*
 * One rulebook page entry, holding its prefab, header, lookup id, and the ability, boon or extra
 * prefabs that the page types read.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

[Serializable]
public class RuleBookPageInfo
{
	public string pageId;

	public GameObject pagePrefab;

	public string headerText;

	public bool abilityPage;

	[ShowIf("abilityPage", true)]
	public Ability ability;

	public BoonData.Type boon;

	public List<GameObject> additivePrefabs = new List<GameObject>();

	[ShowIf("abilityPage", true)]
	public List<string> fillerAbilityIds = new List<string>();
}
