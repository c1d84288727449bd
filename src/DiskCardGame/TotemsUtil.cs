/*
 * Static helpers for totem pieces. AssignAbilityToBottom picks a seeded random ability for a
 * bottom piece from the Part1Modular abilities. It skips abilities listed as redundant for the
 * given tribe, plus any extra ones passed in. AlternateTopsAndBottoms interleaves two item lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class TotemsUtil : MonoBehaviour
	{
		public static void AssignAbilityToBottom(TotemBottomData bottom, Tribe tribe, int randomSeed, int powerMin = 0, int powerMax = 5, bool opponentUsable = false, List<Ability> additionalRedundantAbilities = null)
		{
			// Each call returns a fresh list, so adding the extra abilities here does not affect
			// other calls.
			List<Ability> redundantAbilitiesForTribe = TotemsUtil.GetRedundantAbilitiesForTribe(tribe);
			if (additionalRedundantAbilities != null)
			{
				redundantAbilitiesForTribe.AddRange(additionalRedundantAbilities);
			}
			List<Ability> abilities = AbilitiesUtil.GetAbilities(true, opponentUsable, powerMin, powerMax, AbilityMetaCategory.Part1Modular);
			abilities.RemoveAll((Ability x) => redundantAbilitiesForTribe.Contains(x));
			// Sharp is used when filtering leaves no abilities to choose from.
			Ability ability = Ability.Sharp;
			if (abilities.Count > 0)
			{
				// The same seed and the same list give the same ability each time.
				ability = abilities[SeededRandom.Range(0, abilities.Count, randomSeed)];
			}
			bottom.effectParams.ability = ability;
		}

		public static List<ItemData> AlternateTopsAndBottoms(List<ItemData> tops, List<ItemData> bottoms)
		{
			List<ItemData> alternated = new List<ItemData>();
			// On equal counts the tops list counts as longer, so the result starts with a top.
			// With 2 tops and 3 bottoms the order is b0, t0, b1, t1, b2.
			List<ItemData> longer = (bottoms.Count > tops.Count) ? bottoms : tops;
			List<ItemData> shorter = (longer == tops) ? bottoms : tops;
			for (int i = 0; i < longer.Count; i++)
			{
				alternated.Add(longer[i]);
				// Once the shorter list runs out, only items from the longer list are added.
				if (i < shorter.Count)
				{
					alternated.Add(shorter[i]);
				}
			}
			return alternated;
		}

		private static List<Ability> GetRedundantAbilitiesForTribe(Tribe type)
		{
			List<Ability> list = new List<Ability>();
			// Tribes without a case below get an empty list, so none of their abilities are
			// excluded.
			switch (type)
			{
			case Tribe.Canine:
				list.Add(Ability.Evolve);
				break;
			case Tribe.Bird:
				list.Add(Ability.Flying);
				list.Add(Ability.Deathtouch);
				list.Add(Ability.Submerge);
				list.Add(Ability.Evolve);
				break;
			case Tribe.Hooved:
				list.Add(Ability.Strafe);
				list.Add(Ability.Evolve);
				break;
			case Tribe.Reptile:
				list.Add(Ability.Deathtouch);
				list.Add(Ability.TailOnHit);
				break;
			case Tribe.Insect:
				list.Add(Ability.BeesOnHit);
				list.Add(Ability.CorpseEater);
				break;
			case Tribe.Squirrel:
				list.Add(Ability.Deathtouch);
				list.Add(Ability.Flying);
				list.Add(Ability.Strafe);
				list.Add(Ability.CorpseEater);
				break;
			}
			return list;
		}
	}
}
