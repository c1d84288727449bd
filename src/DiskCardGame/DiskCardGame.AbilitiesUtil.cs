/*
 * Finds ability metadata among all loaded AbilityInfo assets, builds icon resource paths and picks
 * abilities by filter. GetAbilities scans the ability enum values and keeps those whose info
 * passes every filter. GetRandomAbility draws one of those with a seed, so the same seed and the
 * same filtered list give the same ability. The other helpers gather abilities from card
 * modifications and drop extra copies of non-stacking abilities.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class AbilitiesUtil : ScriptableObjectLoader<AbilityInfo>
	{
		/// <summary>
		/// This is a linear search over every loaded asset. It returns the first AbilityInfo whose
		/// ability matches, or null from List.Find when none does.
		/// </summary>
		public static AbilityInfo GetInfo(Ability ability)
		{
			return ScriptableObjectLoader<AbilityInfo>.AllData.Find((AbilityInfo x) => x.ability == ability);
		}

		public static Texture LoadAbilityIcon(string abilityName, bool fillerAbility = false, bool scratched = false)
		{
			string folder = (!fillerAbility) ? "" : "FillerAbilities/";
			string suffix = (!scratched) ? "" : "_scratched";
			// Example: "Sharp" with fillerAbility and scratched set gives
			// Art/Cards/AbilityIcons/FillerAbilities/ability_sharp_scratched. If that texture is
			// missing, the same path without _scratched is tried instead.
			string path = AbilitiesUtil.ICONS_PATH + folder + "ability_" + abilityName.ToLowerInvariant();
			Texture texture = ResourceBank.Get<Texture>(path + suffix);
			if (texture == null)
			{
				return ResourceBank.Get<Texture>(path);
			}
			return texture;
		}

		public static List<Ability> GetAbilities(bool learned, bool opponentUsable = false, int minPower = 0, int maxPower = 5, AbilityMetaCategory categoryCriteria = AbilityMetaCategory.Part1Modular)
		{
			List<Ability> list = new List<Ability>();
			// Only enum values 1 through 98 are tried, so value 0 is never returned.
			for (int abilityIndex = 1; abilityIndex < 99; abilityIndex++)
			{
				AbilityInfo info = AbilitiesUtil.GetInfo((Ability)abilityIndex);
				bool usableMatch = !opponentUsable || info.opponentUsable;
				bool powerInRange = info.powerLevel >= minPower && info.powerLevel <= maxPower;
				bool categoryMatch = info.metaCategories.Contains(categoryCriteria);
				bool learnedMatch = true;
				if (learned)
				{
					learnedMatch = ProgressionData.LearnedAbility(info.ability);
				}
				if (usableMatch && powerInRange && categoryMatch && learnedMatch)
				{
					list.Add((Ability)abilityIndex);
				}
			}
			return list;
		}

		public static Ability GetRandomAbility(int randomSeed, bool learned, bool opponentUsable = false, int minPower = 0, int maxPower = 5, AbilityMetaCategory categoryCriteria = AbilityMetaCategory.Part1Modular)
		{
			List<Ability> abilities = AbilitiesUtil.GetAbilities(learned, opponentUsable, minPower, maxPower, categoryCriteria);
			if (abilities.Count > 0)
			{
				return abilities[SeededRandom.Range(0, abilities.Count, randomSeed)];
			}
			// When nothing passes the filters, the result is Sharp rather than an empty value.
			return Ability.Sharp;
		}

		public static List<Ability> GetAbilitiesFromMods(List<CardModificationInfo> mods)
		{
			List<Ability> list = new List<Ability>();
			foreach (CardModificationInfo mod in mods)
			{
				list.AddRange(mod.abilities);
			}
			return list;
		}

		public static List<Ability> RemoveNonDistinctNonStacking(List<Ability> abilities)
		{
			for (int i = 0; i < abilities.Count; i++)
			{
				// Copies are counted in the list as it stands now, so earlier copies already set
				// to None no longer count. For [A, A, A] with A non-stacking, indexes 0 and 1
				// become None and only the last copy survives. The input list itself is changed
				// and then returned.
				if (abilities.FindAll((Ability x) => x == abilities[i]).Count > 1 && !AbilitiesUtil.GetInfo(abilities[i]).canStack)
				{
					abilities[i] = Ability.None;
				}
			}
			abilities.RemoveAll((Ability x) => x == Ability.None);
			return abilities;
		}

		public const int MAX_ABILITIES = 4;

		public const int MIN_ABILITY_POWER = -3;

		public const int MAX_ABILITY_POWER = 5;

		public const string ICONS_PATH = "Art/Cards/AbilityIcons/";
	}
}
