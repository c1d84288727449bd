/*
 * Holds the concept graph asset, loaded on first access to Tree, and answers whether abilities,
 * mechanics, consumables and cards are unlocked. The per-concept checks scan the graph's nodes for
 * one matching the concept and return that node's PrerequisitesMet, not its own IsSatisfied. A
 * concept with no node in the graph counts as unlocked. CardUnlocked combines its card node's
 * result with ability, complexity and bones checks against ProgressionData.
 */
using UnityEngine;
using XNode;

namespace DiskCardGame
{
	[CreateAssetMenu]
	public class ConceptProgressionTree : NodeGraph
	{
		private static ConceptProgressionTree tree;

		public static ConceptProgressionTree Tree
		{
			get
			{
				Initialize();
				return tree;
			}
		}

		private static void Initialize()
		{
			if (tree == null)
			{
				tree = ResourceBank.Get<ConceptProgressionTree>("Data/Progression/ConceptProgression");
			}
		}

		public bool AbilityUnlocked(Ability ability)
		{
			foreach (ConceptNode node in nodes)
			{
				if (node is AbilityNode && (node as AbilityNode).ability == ability)
				{
					// Returns at the first matching node; the ability itself need not be learned,
					// only its upstream nodes satisfied.
					return node.PrerequisitesMet();
				}
			}
			return true;
		}

		public bool MechanicUnlocked(MechanicsConcept mechanic)
		{
			foreach (ConceptNode node in nodes)
			{
				if (node is MechanicNode && (node as MechanicNode).mechanic == mechanic)
				{
					return node.PrerequisitesMet();
				}
			}
			return true;
		}

		public bool ConsumableUnlocked(ConsumableItemData item)
		{
			foreach (ConceptNode node in nodes)
			{
				if (node is ConsumableNode && (node as ConsumableNode).item == item)
				{
					return node.PrerequisitesMet();
				}
			}
			return true;
		}

		public bool CardUnlocked(CardInfo card, bool andAbilitiesLearned = false)
		{
			bool notLocked = true;
			foreach (ConceptNode node in nodes)
			{
				// The loop does not stop at a match, so if several nodes share a card, the last
				// one decides.
				if (node is CardNode && (node as CardNode).card == card)
				{
					notLocked = node.PrerequisitesMet();
				}
			}
			bool abilitiesUnlocked = true;
			bool abilitiesLearned = true;
			foreach (Ability ability in card.Abilities)
			{
				if (!AbilityUnlocked(ability))
				{
					abilitiesUnlocked = false;
				}
				if (andAbilitiesLearned && !ProgressionData.LearnedAbility(ability))
				{
					abilitiesLearned = false;
				}
			}
			bool complexityMet = true;
			if (card.cardComplexity == CardComplexity.Intermediate && !ProgressionData.LearnedMechanic(MechanicsConcept.IntermediateCards))
			{
				complexityMet = false;
			}
			if (card.cardComplexity == CardComplexity.Advanced && !ProgressionData.LearnedMechanic(MechanicsConcept.AdvancedCards))
			{
				complexityMet = false;
			}
			// Before AdvancedCards is learned, a card with two or more abilities needs all of them
			// learned. For example, a two-ability card with one unlearned ability fails even when
			// andAbilitiesLearned is false.
			bool allAbilitiesLearnedOnMultiAbilityCard = true;
			if (!ProgressionData.LearnedMechanic(MechanicsConcept.AdvancedCards) && card.NumAbilities > 1)
			{
				foreach (Ability ability2 in card.Abilities)
				{
					if (!ProgressionData.LearnedAbility(ability2))
					{
						allAbilitiesLearnedOnMultiAbilityCard = false;
					}
				}
			}
			bool bonesMet = true;
			if (card.BonesCost > 0)
			{
				bonesMet = ProgressionData.LearnedMechanic(MechanicsConcept.Bones);
			}
			return notLocked && abilitiesUnlocked && abilitiesLearned && complexityMet && allAbilitiesLearnedOnMultiAbilityCard && bonesMet;
		}
	}
}
