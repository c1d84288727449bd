/*
 * Records what the player has learned or been introduced to across the save: abilities, mechanics,
 * card names and consumable names, each as a list on the save file's progressionData. Each Set
 * method adds an entry only if it is absent and sends an analytics event with playtime only on
 * that first add, so repeat calls do nothing. The query methods test list membership, and cards
 * are compared by name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class ProgressionData
	{
		public static ProgressionData Data
		{
			get
			{
				return SaveManager.SaveFile.progressionData;
			}
		}

		/// <summary>
		/// Counts list entries, so entries that UnlockAll added twice are counted twice.
		/// </summary>
		public static int NumLearnedAbilities
		{
			get
			{
				return ProgressionData.Data.learnedAbilities.Count;
			}
		}

		/// <summary>
		/// Casts 0 to 98 to abilities and 0 to 63 to mechanics and adds every loaded card name to
		/// both card lists, without the duplicate checks or analytics events of the Set methods.
		/// </summary>
		public static void UnlockAll()
		{
			for (int i = 0; i < 99; i++)
			{
				ProgressionData.Data.learnedAbilities.Add((Ability)i);
			}
			for (int j = 0; j < 64; j++)
			{
				ProgressionData.Data.learnedMechanics.Add((MechanicsConcept)j);
			}
			foreach (CardInfo card in ScriptableObjectLoader<CardInfo>.AllData)
			{
				ProgressionData.Data.learnedCards.Add(card.name);
				ProgressionData.Data.introducedCards.Add(card.name);
			}
		}

		public static bool LearnedAbility(Ability ability)
		{
			return ProgressionData.Data.learnedAbilities.Contains(ability);
		}

		public static bool LearnedMechanic(MechanicsConcept mechanic)
		{
			return ProgressionData.Data.learnedMechanics.Contains(mechanic);
		}

		/// <summary>
		/// A card of Vanilla complexity counts as learned even when its name was never recorded.
		/// </summary>
		public static bool LearnedCard(CardInfo card)
		{
			return ProgressionData.Data.learnedCards.Contains(card.name) || card.cardComplexity == CardComplexity.Vanilla;
		}

		public static bool IntroducedCard(CardInfo card)
		{
			return ProgressionData.Data.introducedCards.Contains(card.name);
		}

		public static bool IntroducedConsumable(ItemData item)
		{
			return ProgressionData.Data.introducedConsumables.Contains(item.name);
		}

		public static void SetAbilityLearned(Ability ability)
		{
			if (!ProgressionData.Data.learnedAbilities.Contains(ability))
			{
				ProgressionData.Data.learnedAbilities.Add(ability);
				AnalyticsManager.SendEventWithPlaytime("ABILITY LEARNED: " + ability.ToString());
			}
		}

		public static void SetMechanicLearned(MechanicsConcept mechanic)
		{
			if (!ProgressionData.Data.learnedMechanics.Contains(mechanic))
			{
				ProgressionData.Data.learnedMechanics.Add(mechanic);
				AnalyticsManager.SendEventWithPlaytime("MECHANIC LEARNED: " + mechanic.ToString());
			}
		}

		public static void SetCardLearned(CardInfo card)
		{
			if (!ProgressionData.Data.learnedCards.Contains(card.name))
			{
				ProgressionData.Data.learnedCards.Add(card.name);
				AnalyticsManager.SendEventWithPlaytime("CARD LEARNED: " + card.name);
			}
		}

		public static void SetCardIntroduced(CardInfo card)
		{
			if (!ProgressionData.Data.introducedCards.Contains(card.name))
			{
				ProgressionData.Data.introducedCards.Add(card.name);
				AnalyticsManager.SendEventWithPlaytime("CARD INTRODUCED: " + card.name);
			}
		}

		/// <summary>
		/// Delegates to the string overload with the item's name.
		/// </summary>
		public static void SetConsumableIntroduced(ItemData item)
		{
			ProgressionData.SetConsumableIntroduced(item.name);
		}

		public static void SetConsumableIntroduced(string name)
		{
			if (!ProgressionData.Data.introducedConsumables.Contains(name))
			{
				ProgressionData.Data.introducedConsumables.Add(name);
				AnalyticsManager.SendEventWithPlaytime("CONSUMABLE INTRODUCED: " + name);
			}
		}

		/// <summary>
		/// A new save starts with Flying already learned and every other list empty.
		/// </summary>
		public ProgressionData()
		{
			this.learnedAbilities = new List<Ability>
			{
				Ability.Flying
			};
			this.learnedMechanics = new List<MechanicsConcept>();
			this.learnedCards = new List<string>();
			this.introducedCards = new List<string>();
			this.introducedConsumables = new List<string>();
		}

		public List<Ability> learnedAbilities;

		public List<MechanicsConcept> learnedMechanics;

		public List<string> learnedCards;

		public List<string> introducedCards;

		public List<string> introducedConsumables;
	}
}
