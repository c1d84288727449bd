/*
 * Refreshes a figurine from save data each time it is enabled. It shows one icon per side-deck
 * ability, in save order. Once the gems module story event is done, it also shows one gem per
 * nonzero entry of the deck gem distribution. Everything is hidden first, so nothing from a
 * previous state stays visible.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class Part3VesselFigurine : MonoBehaviour
{
	[SerializeField]
	private List<MeshFilter> abilityIcons;

	[SerializeField]
	private List<GameObject> gems;

	private void OnEnable()
	{
		UpdateAppearance();
	}

	private void UpdateAppearance()
	{
		abilityIcons.ForEach(delegate(MeshFilter x)
		{
			x.gameObject.SetActive(value: false);
		});
		int iconIndex = 0;
		foreach (Ability sideDeckAbility in Part3SaveData.Data.sideDeckAbilities)
		{
			AbilityInfo info = AbilitiesUtil.GetInfo(sideDeckAbility);
			// Abilities beyond the number of icon slots are skipped.
			if (iconIndex < abilityIcons.Count)
			{
				abilityIcons[iconIndex].gameObject.SetActive(value: true);
				abilityIcons[iconIndex].mesh = info.mesh3D;
			}
			iconIndex++;
		}
		gems.ForEach(delegate(GameObject x)
		{
			x.SetActive(value: false);
		});
		if (StoryEventsData.EventCompleted(StoryEvent.GemsModuleFetched))
		{
			int gemIndex = 0;
			foreach (int gemCount in Part3SaveData.Data.deckGemsDistribution)
			{
				// Gem objects pair with distribution entries by position.
				gems[gemIndex].SetActive(gemCount > 0);
				gemIndex++;
			}
		}
	}
}
