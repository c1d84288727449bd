/*
 * Turns the inspector's page ranges into the flat, ordered page list the rulebook uses. Ability,
 * stat icon, boon and item ranges each scan a fixed index span and keep the entries their lambda
 * accepts for the given meta category. Each kept entry then gets one page with the range's prefab,
 * a numbered header and type-specific fields. Pages are added in range order.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;

namespace DiskCardGame;

[CreateAssetMenu(fileName = "RuleBookInfo", menuName = "RuleBook/Info", order = 1)]
public class RuleBookInfo : ScriptableObject
{
	public List<PageRangeInfo> pageRanges;

	public List<RuleBookPageInfo> ConstructPageData(AbilityMetaCategory metaCategory)
	{
		List<RuleBookPageInfo> pages = new List<RuleBookPageInfo>();
		foreach (PageRangeInfo pageRange in pageRanges)
		{
			switch (pageRange.type)
			{
			case PageRangeType.Abilities:
				// Scans ability values 1 to 98, while stat icons scan 1 to 6, boons 1 to 7, and
				// items every consumable starting from 0.
				pages.AddRange(ConstructPages(pageRange, 99, 1, (int index) => AbilitiesUtil.GetInfo((Ability)index).metaCategories.Contains(metaCategory), FillAbilityPage, Localization.Translate("APPENDIX XII, SUBSECTION VI - ABILITIES {0}")));
				break;
			case PageRangeType.StatIcons:
				pages.AddRange(ConstructPages(pageRange, 7, 1, (int index) => StatIconInfo.GetIconInfo((SpecialStatIcon)index).metaCategories.Contains(metaCategory), FillStatIconPage, Localization.Translate("APPENDIX XII, SUBSECTION VII - VARIABLE STATS {0}")));
				break;
			case PageRangeType.Boons:
				// Boon pages exist only for the Part1Rulebook category and only for boons that
				// have an icon.
				pages.AddRange(ConstructPages(pageRange, 8, 1, (int index) => metaCategory == AbilityMetaCategory.Part1Rulebook && BoonsUtil.GetData((BoonData.Type)index).icon != null, FillBoonPage, Localization.Translate("APPENDIX XII, SUBSECTION VIII - BOONS {0}")));
				break;
			case PageRangeType.Items:
			{
				List<ConsumableItemData> allConsumables = ItemsUtil.AllConsumables;
				pages.AddRange(ConstructPages(pageRange, allConsumables.Count, 0, (int index) => allConsumables[index].rulebookCategory == metaCategory, FillItemPage, Localization.Translate("APPENDIX XII, SUBSECTION IX - ITEMS {0}")));
				break;
			}
			}
		}
		return pages;
	}

	private List<RuleBookPageInfo> ConstructPages(PageRangeInfo pageRange, int numPages, int startIndex, Func<int, bool> doAddPageFunc, Action<RuleBookPageInfo, PageRangeInfo, int> fillPageFunc, string sectionText)
	{
		List<RuleBookPageInfo> pages = new List<RuleBookPageInfo>();
		// Header numbers count only kept entries, so they stay consecutive: if indexes 1, 3 and 4
		// pass, their headers are 1, 2 and 3.
		int headerNumber = 1;
		for (int i = startIndex; i < numPages; i++)
		{
			if (doAddPageFunc(i))
			{
				RuleBookPageInfo ruleBookPageInfo = new RuleBookPageInfo();
				ruleBookPageInfo.pagePrefab = pageRange.rangePrefab;
				ruleBookPageInfo.headerText = string.Format(sectionText, headerNumber);
				// The fill callback runs after the prefab and header are set and adds the id and
				// any extra fields or additive prefabs.
				fillPageFunc(ruleBookPageInfo, pageRange, i);
				pages.Add(ruleBookPageInfo);
				headerNumber++;
			}
		}
		return pages;
	}

	private void FillAbilityPage(RuleBookPageInfo page, PageRangeInfo pageRange, int abilityIndex)
	{
		Ability ability = (Ability)abilityIndex;
		page.abilityPage = true;
		page.pageId = ability.ToString();
		page.ability = ability;
		// Find takes the first additive entry for this ability, so at most one extra prefab is
		// added.
		AdditivePrefabInfo additivePrefabInfo = pageRange.additivePrefabs.Find((AdditivePrefabInfo x) => x.ability == ability);
		if (additivePrefabInfo != null)
		{
			page.additivePrefabs.Add(additivePrefabInfo.prefab);
		}
	}

	private void FillStatIconPage(RuleBookPageInfo page, PageRangeInfo pageRange, int iconIndex)
	{
		page.pageId = ((SpecialStatIcon)iconIndex).ToString();
		// Matched on the stat icon's integer value.
		AdditivePrefabInfo additivePrefabInfo = pageRange.additivePrefabs.Find((AdditivePrefabInfo x) => (int)x.statIcon == iconIndex);
		if (additivePrefabInfo != null)
		{
			page.additivePrefabs.Add(additivePrefabInfo.prefab);
		}
	}

	private void FillBoonPage(RuleBookPageInfo page, PageRangeInfo pageRange, int boonIndex)
	{
		page.pageId = ((BoonData.Type)boonIndex).ToString();
		page.boon = (BoonData.Type)boonIndex;
	}

	private void FillItemPage(RuleBookPageInfo page, PageRangeInfo pageRange, int boonIndex)
	{
		// The page id is the consumable's name, which ItemPage later looks up with
		// GetConsumableByName.
		page.pageId = ItemsUtil.AllConsumables[boonIndex].name;
	}
}
/// <summary>
/// One inspector range, where Odin's ShowIf and HideIf show the header and single page for Unique
/// ranges and the prefab fields for all other types.
/// </summary>
[Serializable]
public class PageRangeInfo
{
	public PageRangeType type;

	[HideIf("type", PageRangeType.Unique, true)]
	public GameObject rangePrefab;

	[HideIf("type", PageRangeType.Unique, true)]
	public List<AdditivePrefabInfo> additivePrefabs;

	[ShowIf("type", PageRangeType.Unique, true)]
	public string headerText;

	[ShowIf("type", PageRangeType.Unique, true)]
	public RuleBookPageInfo uniquePage;
}
