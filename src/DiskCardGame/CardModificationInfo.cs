/*
 * Describes one change layered onto a card. It covers stat and cost adjustments, added or negated
 * abilities, gem costs, special abilities and decals. It also records flags for where the mod came
 * from and optional death card, bounty hunter or build-a-card portrait data. GetPowerLevel values
 * a mod the way CardInfoGenerator spends points: two per attack, one per health, plus each
 * ability's power level.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
	public class CardModificationInfo : ICloneable
	{
		public string singletonId;

		public string nameReplacement;

		public int attackAdjustment;

		public int healthAdjustment;

		public int bloodCostAdjustment;

		public int bonesCostAdjustment;

		/// <summary>
		/// BountyHunterGenerator also stores a hunter's spawn turn index here.
		/// </summary>
		public int energyCostAdjustment;

		public bool nullifyGemsCost;

		public bool gemify;

		public SpecialStatIcon statIcon;

		public bool fromCardMerge;

		public bool fromDuplicateMerge;

		public bool fromTotem;

		public bool fromLatch;

		public bool fromOverclock;

		public bool sideDeckMod;

		public bool nonCopyable;

		public string transformerBeastCardId;

		public DeathCardInfo deathCardInfo;

		public BountyHunterInfo bountyHunterInfo;

		public BuildACardPortraitInfo buildACardPortraitInfo;

		public List<Ability> abilities = new List<Ability>();

		public List<Ability> negateAbilities = new List<Ability>();

		public List<GemType> addGemCost = new List<GemType>();

		public List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();

		[SerializeField]
		private List<string> decalIds;

		public bool RemoveOnUpkeep { get; set; }

		/// <summary>
		/// The list is created on first access, so a mod loaded without decal data still returns a
		/// usable list.
		/// </summary>
		public List<string> DecalIds
		{
			get
			{
				if (decalIds == null)
				{
					decalIds = new List<string>();
				}
				return decalIds;
			}
		}

		public CardModificationInfo()
		{
		}

		/// <summary>
		/// Copies only the card's abilities, with no stats or costs.
		/// </summary>
		public CardModificationInfo(CardInfo card)
		{
			abilities.AddRange(card.Abilities);
		}

		public CardModificationInfo(Ability ability)
		{
			abilities.Add(ability);
		}

		public CardModificationInfo(int attack, int health)
		{
			attackAdjustment = attack;
			healthAdjustment = health;
		}

		public bool HasAbility(Ability ability)
		{
			return abilities.Contains(ability);
		}

		public bool HasConduitAbility()
		{
			return abilities.Exists((Ability x) => AbilitiesUtil.GetInfo(x).conduit);
		}

		public int GetPowerLevel()
		{
			// For example, +1 attack, +2 health and one ability of power 3 gives 2 + 2 + 3 = 7.
			int powerLevel = attackAdjustment * 2 + healthAdjustment;
			foreach (Ability ability in abilities)
			{
				AbilityInfo info = AbilitiesUtil.GetInfo(ability);
				powerLevel += info.powerLevel;
			}
			return powerLevel;
		}

		public object Clone()
		{
			// The four list fields get fresh copies so edits on the clone don't reach the
			// original. decalIds and the info objects are still shared references.
			CardModificationInfo cardModificationInfo = (CardModificationInfo)MemberwiseClone();
			cardModificationInfo.abilities = new List<Ability>(abilities);
			cardModificationInfo.negateAbilities = new List<Ability>(negateAbilities);
			cardModificationInfo.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
			cardModificationInfo.addGemCost = new List<GemType>(addGemCost);
			return cardModificationInfo;
		}
	}
}
