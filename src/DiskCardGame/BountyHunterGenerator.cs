using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	/// <summary>
	/// Replaces one card in an opponent's turn plan with a bounty hunter. It reuses a saved hunter
	/// of the current tier or generates a new one.
	/// </summary>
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
			int num = SaveManager.SaveFile.GetCurrentRandomSeed();
			int bounty = Part3SaveData.Data.bounty;
			// The chance is 0.4 per battle since the last hunter: 40% after one, certain from
			// three on. The seed advances with each roll, so every roll differs but repeats for
			// the same save seed.
			if (ProgressionData.LearnedMechanic(MechanicsConcept.Part3Bounty) && Part3SaveData.Data.BountyTier >= 1 && SeededRandom.Value(num++) < Part3SaveData.Data.battlesSinceBountyHunter * BOUNTY_HUNTER_PROBABILITY)
			{
				int num2;
				CardModificationInfo cardModificationInfo;
				List<CardModificationInfo> list = Part3SaveData.Data.bountyHunterMods.FindAll((CardModificationInfo x) => x.bountyHunterInfo.tier == Part3SaveData.Data.BountyTier);
				// Reuse chance is 0.33 per saved hunter of this tier: 33% with one, 99% with
				// three.
				if (list.Count > 0 && SeededRandom.Value(num++) < list.Count * 0.33f)
				{
					cardModificationInfo = list[SeededRandom.Range(0, list.Count, num++)];
					num2 = cardModificationInfo.energyCostAdjustment;
				}
				else
				{
					// Subtracting 1 gives a zero-based turn index.
					num2 = SeededRandom.Range(3, 6, num++) - 1;
					cardModificationInfo = GenerateMod(num2, bounty);
				}
				num2 = Mathf.Clamp(num2, 0, turnPlan.Count - 1);
				CardInfo cardInfo = null;
				// Searches from the chosen turn down to turn 1 and never places a hunter on turn
				// 0.
				while (cardInfo == null && num2 > 0)
				{
					if (turnPlan.Count > 0)
					{
						// Looks for a card weaker than a hunter built for this turn would be.
						cardInfo = turnPlan[num2].Find((CardInfo x) => x.PowerLevel < GetStatPoints(num2, bounty));
					}
					if (cardInfo == null)
					{
						num2--;
					}
				}
				// If nothing was replaced, the counter is neither reset nor increased, so the next
				// battle rolls at the same odds.
				if (cardInfo != null)
				{
					turnPlan[num2].Remove(cardInfo);
					turnPlan[num2].Add(GenerateCardInfo(cardModificationInfo));
					// Reused hunters are already saved; only new ones are added.
					if (!Part3SaveData.Data.bountyHunterMods.Contains(cardModificationInfo))
					{
						Part3SaveData.Data.bountyHunterMods.Add(cardModificationInfo);
					}
					Part3SaveData.Data.battlesSinceBountyHunter = 0;
				}
			}
			else
			{
				Part3SaveData.Data.battlesSinceBountyHunter++;
			}
			return turnPlan;
		}

		private static CardInfo GenerateCardInfo(CardModificationInfo mod)
		{
			CardInfo cardInfo = CardLoader.GetCardByName("!BOUNTYHUNTER_BASE");
			cardInfo.Mods.Add(mod);
			return cardInfo;
		}

		private static CardModificationInfo GenerateMod(int turnNumber, int bounty)
		{
			List<AbilityInfo> validAbilities = ScriptableObjectLoader<AbilityInfo>.AllData.FindAll((AbilityInfo x) => x.metaCategories.Contains(AbilityMetaCategory.BountyHunter));
			int totalStatPoints = GetStatPoints(turnNumber, bounty);
			CardModificationInfo cardModificationInfo = CardInfoGenerator.CreateRandomizedAbilitiesStatsMod(validAbilities, totalStatPoints);
			cardModificationInfo.bountyHunterInfo = new BountyHunterInfo();
			cardModificationInfo.bountyHunterInfo.RandomizeIndices();
			cardModificationInfo.bountyHunterInfo.tier = Part3SaveData.Data.BountyTier;
			// Equals the number of hunters saved before this one, so each new hunter gets the next
			// intro line.
			cardModificationInfo.bountyHunterInfo.dialogueIndex = Part3SaveData.Data.bountyHunterMods.Count;
			cardModificationInfo.nameReplacement = GenerateName();
			// The energy cost adjustment also stores the spawn turn; reused hunters read it back
			// to choose their turn.
			cardModificationInfo.energyCostAdjustment = turnNumber;
			return cardModificationInfo;
		}

		private static string GenerateName()
		{
			string obj = Localization.Translate(NAMES[Random.Range(0, NAMES.Length)]);
			string text = Localization.Translate(NAMES[Random.Range(0, NAMES.Length)]);
			// When both names total 10 characters or fewer, the second gets a prefix or a suffix
			// at even odds.
			if (obj.Length + text.Length <= 10)
			{
				if (CustomRandom.Bool())
				{
					text = $"{Localization.Translate(NAME_PREFIXES[Random.Range(0, NAME_PREFIXES.Length)])}{text}";
				}
				else
				{
					text = $"{text}{Localization.Translate(NAME_SUFFIXES[Random.Range(0, NAME_SUFFIXES.Length)])}";
				}
			}
			return $"{obj} {text}";
		}

		private static int GetStatPoints(int turnNumber, int bounty)
		{
			// Integer division: bounty 25 on turn 3 gives 2 + 3 + 4 = 9 points.
			return bounty / 10 + turnNumber + 4;
		}
	}
}
