/*
 * Decides whether a battle's turn plan gets a bounty hunter, and builds that card.
 * TryAddBountyHunterToTurnPlan rolls against a chance that grows with battlesSinceBountyHunter. It
 * then either reuses a hunter saved for the current bounty tier or generates a new stat mod, name
 * and face. That hunter replaces a weaker card in the plan. New hunters are appended to the save's
 * bountyHunterMods, and the counter resets only when a card is actually replaced.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class BountyHunterGenerator
	{
		private static readonly string[] NAMES = "Barry Bolt Gear Zap Rust Clain Clank Tank Gun Shoot Maksim Wilkin Kaycee Hobbes Grind Blast Crash Moon Zip".Split(' ');

		private static readonly string[] NAME_SUFFIXES = "son stein dottir vic berg sky ski".Split(' ');

		private static readonly string[] NAME_PREFIXES = new string[] { "Mac", "Mc", "Von ", "Van " };

		private const int MIN_SPAWN_TURN = 3;

		private const int MAX_SPAWN_TURN = 5;

		private const float BOUNTY_HUNTER_PROBABILITY = 0.4f;

		public static List<List<CardInfo>> TryAddBountyHunterToTurnPlan(List<List<CardInfo>> turnPlan)
		{
			int randomSeed = SaveManager.SaveFile.GetCurrentRandomSeed();
			int bounty = Part3SaveData.Data.bounty;
			// Each roll uses the next value of a seed taken from the run's current random seed.
			// The chance is battlesSinceBountyHunter times 0.4: zero right after a hunter, 0.4
			// after one battle, and at least 1 from three battles on.
			if (ProgressionData.LearnedMechanic(MechanicsConcept.Part3Bounty) && Part3SaveData.Data.BountyTier >= 1 && SeededRandom.Value(randomSeed++) < Part3SaveData.Data.battlesSinceBountyHunter * BOUNTY_HUNTER_PROBABILITY)
			{
				int turnIndex;
				CardModificationInfo hunterMod;
				List<CardModificationInfo> savedHunters = Part3SaveData.Data.bountyHunterMods.FindAll((CardModificationInfo x) => x.bountyHunterInfo.tier == Part3SaveData.Data.BountyTier);
				// Reuse chance is 0.33 per saved hunter of this tier, so three saved hunters give
				// 0.99.
				if (savedHunters.Count > 0 && SeededRandom.Value(randomSeed++) < savedHunters.Count * 0.33f)
				{
					hunterMod = savedHunters[SeededRandom.Range(0, savedHunters.Count, randomSeed++)];
					// A saved hunter's spawn turn was stored in energyCostAdjustment by
					// GenerateMod.
					turnIndex = hunterMod.energyCostAdjustment;
				}
				else
				{
					// The roll runs from MIN_SPAWN_TURN up to 6, and subtracting one turns it into
					// a zero-based turn index.
					turnIndex = SeededRandom.Range(MIN_SPAWN_TURN, 6, randomSeed++) - 1;
					hunterMod = GenerateMod(turnIndex, bounty);
				}
				// An empty plan clamps to -1, so the search loop is skipped and nothing is
				// replaced.
				turnIndex = Mathf.Clamp(turnIndex, 0, turnPlan.Count - 1);
				CardInfo cardToReplace = null;
				// Walks back from the chosen turn looking for a card weaker than the hunter's
				// budget at that turn. Turn 0 is never searched. If no card is found, the plan is
				// left unchanged and the counter is not reset.
				while (cardToReplace == null && turnIndex > 0)
				{
					if (turnPlan.Count > 0)
					{
						// The lambda reads turnIndex as it is now. For example, bounty 25 at turn
						// index 3 accepts any card with PowerLevel below 9.
						cardToReplace = turnPlan[turnIndex].Find((CardInfo x) => x.PowerLevel < GetStatPoints(turnIndex, bounty));
					}
					if (cardToReplace == null)
					{
						turnIndex--;
					}
				}
				if (cardToReplace != null)
				{
					turnPlan[turnIndex].Remove(cardToReplace);
					turnPlan[turnIndex].Add(GenerateCardInfo(hunterMod));
					// A reused hunter is already in the list, so only newly generated ones are
					// saved.
					if (!Part3SaveData.Data.bountyHunterMods.Contains(hunterMod))
					{
						Part3SaveData.Data.bountyHunterMods.Add(hunterMod);
					}
					Part3SaveData.Data.battlesSinceBountyHunter = 0;
				}
			}
			else
			{
				// The counter grows only when the chance roll fails. A successful roll that finds
				// no card leaves it unchanged.
				Part3SaveData.Data.battlesSinceBountyHunter++;
			}
			return turnPlan;
		}

		private static CardInfo GenerateCardInfo(CardModificationInfo mod)
		{
			// Each call loads the base hunter card and attaches the mod that carries its stats,
			// abilities and name.
			CardInfo cardInfo = CardLoader.GetCardByName("!BOUNTYHUNTER_BASE");
			cardInfo.Mods.Add(mod);
			return cardInfo;
		}

		private static CardModificationInfo GenerateMod(int turnNumber, int bounty)
		{
			// Only abilities tagged for bounty hunters are offered, and the budget comes from
			// GetStatPoints for the spawn turn.
			List<AbilityInfo> validAbilities = ScriptableObjectLoader<AbilityInfo>.AllData.FindAll((AbilityInfo x) => x.metaCategories.Contains(AbilityMetaCategory.BountyHunter));
			int totalStatPoints = GetStatPoints(turnNumber, bounty);
			CardModificationInfo cardModificationInfo = CardInfoGenerator.CreateRandomizedAbilitiesStatsMod(validAbilities, totalStatPoints);
			cardModificationInfo.bountyHunterInfo = new BountyHunterInfo();
			cardModificationInfo.bountyHunterInfo.RandomizeIndices();
			cardModificationInfo.bountyHunterInfo.tier = Part3SaveData.Data.BountyTier;
			// dialogueIndex is the number of hunters saved before this one; BountyHunterInfo caps
			// the line it picks.
			cardModificationInfo.bountyHunterInfo.dialogueIndex = Part3SaveData.Data.bountyHunterMods.Count;
			cardModificationInfo.nameReplacement = GenerateName();
			cardModificationInfo.energyCostAdjustment = turnNumber;
			return cardModificationInfo;
		}

		private static string GenerateName()
		{
			// Names use UnityEngine.Random rather than the run seed, so they do not repeat with
			// the seed.
			string firstName = Localization.Translate(NAMES[Random.Range(0, NAMES.Length)]);
			string lastName = Localization.Translate(NAMES[Random.Range(0, NAMES.Length)]);
			// Short names get a prefix or a suffix on the last name, while a combined length over
			// 10 is left bare. For example, Zap and Bolt (7 letters) may become Zap MacBolt or Zap
			// Boltson.
			if (firstName.Length + lastName.Length <= 10)
			{
				if (CustomRandom.Bool())
				{
					lastName = $"{Localization.Translate(NAME_PREFIXES[Random.Range(0, NAME_PREFIXES.Length)])}{lastName}";
				}
				else
				{
					lastName = $"{lastName}{Localization.Translate(NAME_SUFFIXES[Random.Range(0, NAME_SUFFIXES.Length)])}";
				}
			}
			return $"{firstName} {lastName}";
		}

		private static int GetStatPoints(int turnNumber, int bounty)
		{
			// Budget rises by one per ten bounty and one per turn: bounty 25 at turn index 3 gives
			// 2 + 3 + 4 = 9.
			return bounty / 10 + turnNumber + 4;
		}
	}
}
