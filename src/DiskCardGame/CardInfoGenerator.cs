/*
 * Builds a random card modification worth a given number of stat points, spending them first on
 * abilities and then on health and attack.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CardInfoGenerator
	{
		public static CardModificationInfo CreateRandomizedAbilitiesStatsMod(List<AbilityInfo> validAbilities, int totalStatPoints, int minAttack = 1, int minHealth = 2)
		{
			CardModificationInfo cardModificationInfo = new CardModificationInfo();
			// Attack costs two points and health one, so the minimum stats are reserved first: 9
			// points with defaults leaves 9 - 2 - 2 = 5.
			int availableStatPoints = totalStatPoints - minAttack * 2 - minHealth;
			// This edits the caller's list in place, dropping abilities that cost more than the
			// remaining points.
			validAbilities.RemoveAll((AbilityInfo x) => x.powerLevel > availableStatPoints);
			float stopChance = 0.25f;
			// Stop chance rises by 0.25 after each pick and Random.value never exceeds 1, so at
			// most three abilities are added.
			while (validAbilities.Count > 0 && Random.value > stopChance)
			{
				AbilityInfo abilityInfo = validAbilities[Random.Range(0, validAbilities.Count)];
				cardModificationInfo.abilities.Add(abilityInfo.ability);
				availableStatPoints -= abilityInfo.powerLevel;
				validAbilities.Remove(abilityInfo);
				validAbilities.RemoveAll((AbilityInfo x) => x.powerLevel > availableStatPoints);
				stopChance += 0.25f;
			}
			// Leftover points go randomly to health and the rest is halved into attack, losing an
			// odd point. For example, 5 left with 2 to health leaves 3, which gives 1 attack.
			int healthPoints = Random.Range(0, availableStatPoints + 1);
			availableStatPoints -= healthPoints;
			int attackPoints = availableStatPoints / 2;
			cardModificationInfo.attackAdjustment = minAttack + attackPoints;
			cardModificationInfo.healthAdjustment = minHealth + healthPoints;
			return cardModificationInfo;
		}
	}
}
