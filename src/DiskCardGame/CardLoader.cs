/*
 * Looks up card definitions in the full loaded set and hands out copies. Every getter that returns
 * a card clones it, so callers can add mods without changing the shared definitions. Random picks
 * use either Unity's global random or a seed passed in. The seeded picks draw from cards unlocked
 * in progression, with one-per-deck cards already in the run deck removed.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame;

public class CardLoader : ScriptableObjectLoader<CardInfo>
{
	public static string[] PeltNames
	{
		get
		{
			return new string[3] { "PeltHare", "PeltWolf", "PeltGolden" };
		}
	}

	public static List<CardInfo> LearnedCards
	{
		get
		{
			// Learned cards are choice-node cards that the progression data marks as learned.
			return ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.metaCategories.Contains(CardMetaCategory.ChoiceNode) && ProgressionData.LearnedCard(x));
		}
	}

	public static CardInfo CreateDeathCard(CardModificationInfo deathCardMod)
	{
		// Every death card starts from the same base card; the mod added to the clone carries what
		// makes each one different.
		CardInfo cardInfo = GetCardByName("!DEATHCARD_BASE");
		cardInfo.Mods.Add(deathCardMod);
		return cardInfo;
	}

	public static List<CardInfo> GetUnlockedCards(CardMetaCategory category, CardTemple temple)
	{
		// Cards must match the category and the temple exactly and be unlocked in the concept
		// progression tree.
		List<CardInfo> matchingCards = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.metaCategories.Contains(category) && x.temple == temple && ConceptProgressionTree.Tree.CardUnlocked(x, false));
		return RemoveDeckSingletonsIfInDeck(matchingCards);
	}

	public static List<CardInfo> GetPixelCards()
	{
		return ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.pixelPortrait != null);
	}

	public static CardInfo GetPureRandomCard()
	{
		return Clone(ScriptableObjectLoader<CardInfo>.AllData[UnityEngine.Random.Range(0, ScriptableObjectLoader<CardInfo>.AllData.Count)]);
	}

	public static CardInfo GetRandomLearnedCard()
	{
		List<CardInfo> learnedCards = LearnedCards;
		return Clone(learnedCards[UnityEngine.Random.Range(0, learnedCards.Count)]);
	}

	public static CardInfo GetRandomUnlockedRareCard(int randomSeed)
	{
		List<CardInfo> unlockedCards = GetUnlockedCards(CardMetaCategory.Rare, CardTemple.Nature);
		return Clone(unlockedCards[SeededRandom.Range(0, unlockedCards.Count, randomSeed)]);
	}

	public static CardInfo GetRandomRareCard(CardTemple temple)
	{
		List<CardInfo> rareCards = ScriptableObjectLoader<CardInfo>.AllData.FindAll((CardInfo x) => x.metaCategories.Contains(CardMetaCategory.Rare) && x.temple == temple);
		return Clone(rareCards[UnityEngine.Random.Range(0, rareCards.Count)]);
	}

	public static CardInfo GetRandomChoosableCardWithCost(int randomSeed, int bloodCost)
	{
		List<CardInfo> cardsWithCost = GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature).FindAll((CardInfo x) => x.BloodCost == bloodCost);
		// Returns null instead of picking when no unlocked choice card has that blood cost; the
		// tribe and bones variants below do the same.
		if (cardsWithCost.Count == 0)
		{
			return null;
		}
		return Clone(cardsWithCost[SeededRandom.Range(0, cardsWithCost.Count, randomSeed)]);
	}

	public static CardInfo GetRandomChoosableCardOfTribe(int randomSeed, Tribe tribe)
	{
		List<CardInfo> tribeCards = GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature).FindAll((CardInfo x) => x.IsOfTribe(tribe));
		if (tribeCards.Count == 0)
		{
			return null;
		}
		return Clone(tribeCards[SeededRandom.Range(0, tribeCards.Count, randomSeed)]);
	}

	public static CardInfo GetRandomChoosableBonesCard(int randomSeed)
	{
		List<CardInfo> bonesCards = GetUnlockedCards(CardMetaCategory.ChoiceNode, CardTemple.Nature).FindAll((CardInfo x) => x.BonesCost > 0);
		if (bonesCards.Count == 0)
		{
			return null;
		}
		return Clone(bonesCards[SeededRandom.Range(0, bonesCards.Count, randomSeed)]);
	}

	public static CardInfo GetRandomChoosableCard(int randomSeed, CardTemple temple = CardTemple.Nature)
	{
		List<CardInfo> choosableCards = GetUnlockedCards(CardMetaCategory.ChoiceNode, temple);
		return Clone(choosableCards[SeededRandom.Range(0, choosableCards.Count, randomSeed)]);
	}

	public static CardInfo GetCardByName(string name)
	{
		return Clone(ScriptableObjectLoader<CardInfo>.AllData.Find((CardInfo x) => x.name == name));
	}

	/// <summary>
	/// Picks up to numCards distinct cards by removing each pick from cardPool, so the caller's
	/// list shrinks in place, and fewer cards come back if the pool runs out. The seed advances
	/// after every draw, so the same seed and pool give the same picks.
	/// </summary>
	public static List<CardInfo> GetDistinctCardsFromPool(int randomSeed, int numCards, List<CardInfo> cardPool, bool withRandomLearnedAbility = false, bool opponentUsableAbility = false)
	{
		List<CardInfo> chosenCards = new List<CardInfo>();
		while (chosenCards.Count < numCards && cardPool.Count > 0)
		{
			CardInfo item = cardPool[SeededRandom.Range(0, cardPool.Count, randomSeed++)];
			CardInfo cardInfo = Clone(item);
			if (withRandomLearnedAbility)
			{
				CardModificationInfo randomAbilityModForCard = GetRandomAbilityModForCard(randomSeed++, cardInfo, opponentUsableAbility);
				// With fewer than three learned abilities, the random ability is replaced by
				// Flying, or by Sharp if the card already flies.
				if (ProgressionData.NumLearnedAbilities < 3)
				{
					if (cardInfo.HasAbility(Ability.Flying))
					{
						randomAbilityModForCard.abilities[0] = Ability.Sharp;
					}
					else
					{
						randomAbilityModForCard.abilities[0] = Ability.Flying;
					}
				}
				else
				{
					// Otherwise it redraws with fresh seeds until the ability is one the card
					// lacks.
					while (cardInfo.HasAbility(randomAbilityModForCard.abilities[0]))
					{
						randomAbilityModForCard = GetRandomAbilityModForCard(randomSeed++, cardInfo, opponentUsableAbility);
					}
				}
				cardInfo.Mods.Add(randomAbilityModForCard);
			}
			chosenCards.Add(cardInfo);
			cardPool.Remove(item);
		}
		return chosenCards;
	}

	public static CardModificationInfo GetRandomAbilityModForCard(int randomSeed, CardInfo card, bool opponentUsableOnly = false)
	{
		CardModificationInfo cardModificationInfo = new CardModificationInfo();
		// Draws from Part1Modular abilities and marks the mod as a merge mod, which
		// EmissionEnabledForCard in the 3D displayer treats as a reason to show the glowing
		// portrait.
		Ability ability = AbilitiesUtil.GetRandomAbility(randomSeed, true, opponentUsableOnly, 0, 5, AbilityMetaCategory.Part1Modular);
		cardModificationInfo.abilities.Add(ability);
		cardModificationInfo.fromCardMerge = true;
		return cardModificationInfo;
	}

	private static List<CardInfo> RemoveDeckSingletonsIfInDeck(List<CardInfo> cards)
	{
		// Removes one-per-deck cards whose name already appears in the run's deck list; it changes
		// and returns the same list.
		cards.RemoveAll((CardInfo x) => x.onePerDeck && RunState.DeckList.Exists((CardInfo y) => y.name == x.name));
		return cards;
	}

	private static CardInfo Clone(CardInfo c)
	{
		return c.Clone() as CardInfo;
	}
}
