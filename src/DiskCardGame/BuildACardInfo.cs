/*
 * Holds the player's choices for a built card. One mod carries cost, stats, abilities and three
 * portrait sprite indices, and three more indices pick the name parts. ToCardInfo loads the base
 * card, writes the composed name into the mod and attaches it. The allowed abilities are gathered
 * once from all ability data tagged for build-a-card.
 */
using System;
using System.Collections.Generic;

namespace DiskCardGame
{
	public class BuildACardInfo
	{
		public static List<Ability> GetValidAbilities()
		{
			// Filled on the first call; every later call returns the same list instance.
			if (BuildACardInfo.validAbilities == null)
			{
				BuildACardInfo.validAbilities = new List<Ability>();
				foreach (AbilityInfo abilityInfo in ScriptableObjectLoader<AbilityInfo>.AllData.FindAll((AbilityInfo x) => x.metaCategories.Contains(AbilityMetaCategory.Part3BuildACard)))
				{
					BuildACardInfo.validAbilities.Add(abilityInfo.ability);
				}
			}
			return BuildACardInfo.validAbilities;
		}

		public void Initialize()
		{
			// Must run before the other instance members, since mod and nameIndices stay null
			// until then.
			this.mod = new CardModificationInfo();
			this.mod.healthAdjustment = 1;
			this.mod.buildACardPortraitInfo = new BuildACardPortraitInfo();
			// Three zeros pick the first option of each portrait part, and likewise of each name
			// part below.
			this.mod.buildACardPortraitInfo.spriteIndices = new int[3];
			this.nameIndices = new int[3];
		}

		public CardInfo ToCardInfo()
		{
			CardInfo cardByName = CardLoader.GetCardByName("!BUILDACARD_BASE");
			// The name is composed at conversion time, so the latest name indices are used.
			this.mod.nameReplacement = this.GetName();
			cardByName.Mods.Add(this.mod);
			return cardByName;
		}

		public string GetName()
		{
			string text = "";
			for (int i = 0; i < this.nameIndices.Length; i++)
			{
				// A space goes before part two; before part three only when FINAL_NAME_SPACING is
				// false. Untranslated, indices {0,1,2} give "BIG SMART X", while {0,1,9} give "BIG
				// SMART?".
				if (i == 2)
				{
					text += (BuildACardInfo.FINAL_NAME_SPACING[this.nameIndices[i]] ? "" : " ");
				}
				else if (i == 1)
				{
					text += " ";
				}
				text += Localization.Translate(BuildACardInfo.NAME_OPTIONS[i][this.nameIndices[i]]);
			}
			return text;
		}

		public int GetAbilityAtIndex(int index)
		{
			// Returns the ability's position in the valid list, or -1 when fewer than index+1
			// abilities are set; an ability absent from that list also yields -1.
			if (this.mod.abilities.Count > index)
			{
				return BuildACardInfo.GetValidAbilities().IndexOf(this.mod.abilities[index]);
			}
			return -1;
		}

		public BuildACardInfo()
		{
		}

		public CardModificationInfo mod;

		public int[] nameIndices;

		/// <summary>
		/// Each NAME_OPTIONS row and FINAL_NAME_SPACING holds this many entries.
		/// </summary>
		public const int NUM_NAME_OPTIONS = 11;

		public const int NUM_PORTRAIT_OPTIONS = 5;

		public static readonly string[][] NAME_OPTIONS = new string[][]
		{
			new string[]
			{
				"BIG",
				"LIL",
				"TALL",
				"HOLY",
				"NOT",
				"THE",
				"DAT",
				"ST.",
				"DR.",
				"MRS.",
				"MR."
			},
			new string[]
			{
				"FAT",
				"SMART",
				"GOOD",
				"HELP",
				"SHOOT",
				"LOOT",
				"TOOT",
				"LOL",
				"THE",
				"SCREW",
				"FIRE"
			},
			new string[]
			{
				"2000",
				"BOI",
				"X",
				"ESQ.",
				"ROBO",
				"THING",
				"YOU",
				"BOT",
				"MATIC",
				"?",
				"!"
			}
		};

		/// <summary>
		/// Indexed by the third name part's choice; true attaches that part with no space, as with
		/// "BOT" giving "BIG SMARTBOT".
		/// </summary>
		private static readonly bool[] FINAL_NAME_SPACING = new bool[]
		{
			false,
			false,
			false,
			false,
			false,
			false,
			false,
			true,
			true,
			true,
			true
		};

		private static List<Ability> validAbilities;
	}
}
