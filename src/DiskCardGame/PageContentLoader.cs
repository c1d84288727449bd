/*
 * Builds the content of one physical rulebook page from a RuleBookPageInfo. It keeps one page
 * object per prefab, respawns the additive prefabs, then calls FillPage with the arguments that
 * page type expects.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class PageContentLoader : ManagedBehaviour
{
	private GameObject currentPagePrefab;

	private GameObject currentPageObj;

	private List<GameObject> currentAdditiveObjects = new List<GameObject>();

	public void LoadPage(RuleBookPageInfo pageInfo)
	{
		// The page object is reused when consecutive pages share a prefab, and a prefab change
		// destroys it and spawns a new one.
		if (currentPagePrefab != pageInfo.pagePrefab)
		{
			if (currentPageObj != null)
			{
				Object.Destroy(currentPageObj);
			}
			currentPageObj = Object.Instantiate(pageInfo.pagePrefab, base.transform.position, base.transform.rotation, base.transform);
		}
		currentPagePrefab = pageInfo.pagePrefab;
		// Additive objects are rebuilt on every load, even when the page prefab is unchanged.
		foreach (GameObject currentAdditiveObject in currentAdditiveObjects)
		{
			Object.Destroy(currentAdditiveObject);
		}
		currentAdditiveObjects.Clear();
		foreach (GameObject additivePrefab in pageInfo.additivePrefabs)
		{
			if (additivePrefab != null)
			{
				GameObject additiveObject = Object.Instantiate(additivePrefab, base.transform.position, base.transform.rotation, base.transform);
				additiveObject.SetActive(value: true);
				currentAdditiveObjects.Add(additiveObject);
			}
		}
		// Ability pages get the ability and filler ids, stat icon and item pages get the page id
		// string, boon pages get the boon type, and any other page gets only the header.
		RuleBookPage page = currentPageObj.GetComponent<RuleBookPage>();
		if (page is AbilityPage)
		{
			page.FillPage(pageInfo.headerText, pageInfo.ability, pageInfo.fillerAbilityIds);
		}
		else if (page is StatIconPage)
		{
			page.FillPage(pageInfo.headerText, pageInfo.pageId);
		}
		else if (page is BoonPage)
		{
			page.FillPage(pageInfo.headerText, pageInfo.boon);
		}
		else if (page is ItemPage)
		{
			page.FillPage(pageInfo.headerText, pageInfo.pageId);
		}
		else
		{
			page.FillPage(pageInfo.headerText);
		}
	}
}
