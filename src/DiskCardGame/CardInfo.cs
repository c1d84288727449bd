using System;
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// One card's data, loaded from Resources by CardLoader. The asset name is the card id. Stats,
    /// costs and abilities read through the properties are the base values with every mod in Mods
    /// applied on top.
    /// </summary>
    [CreateAssetMenu(fileName = "CardInfo", menuName = "Cards/CardInfo", order = 1)]
    public class CardInfo : ScriptableObject, ICloneable
    {
        [SerializeField]
        private string displayedName;

        [SerializeField]
        private int baseAttack;

        [SerializeField]
        private int baseHealth;

        [SerializeField]
        private int cost;

        [SerializeField]
        private int bonesCost;

        [SerializeField]
        private int energyCost;

        [SerializeField]
        private List<GemType> gemsCost = new List<GemType>();

        [SerializeField]
        private List<Ability> abilities = new List<Ability>();

        [SerializeField]
        private List<SpecialTriggeredAbility> specialAbilities = new List<SpecialTriggeredAbility>();

        [SerializeField]
        private SpecialStatIcon specialStatIcon;

        [SerializeField]
        private GameObject animatedPortrait;

        [SerializeField]
        private List<Texture> decals = new List<Texture>();

        public List<CardMetaCategory> metaCategories = new List<CardMetaCategory>();

        public CardComplexity cardComplexity;

        public CardTemple temple;

        public List<Tribe> tribes = new List<Tribe>();

        public List<Trait> traits = new List<Trait>();

        public bool onePerDeck;

        public string defaultEvolutionName;

        public BoonData.Type boon;

        public List<CardAppearanceBehaviour.Appearance> appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>();

        public Sprite portraitTex;

        public Sprite alternatePortrait;

        public Sprite pixelPortrait;

        public Texture titleGraphic;

        private List<CardModificationInfo> mods = new List<CardModificationInfo>();

        private List<Texture> tempDecals = new List<Texture>();

        /// <summary>
        /// Mods layered on this copy of the card. Clone gives the copy its own mods.
        /// </summary>
        public List<CardModificationInfo> Mods
        {
            get
            {
                if (mods == null)
                {
                    mods = new List<CardModificationInfo>();
                }
                return mods;
            }
        }

        /// <summary>
        /// Decals for this copy only (a boon card's art); not part of the card data.
        /// </summary>
        public List<Texture> TempDecals
        {
            get
            {
                if (tempDecals == null)
                {
                    tempDecals = new List<Texture>();
                }
                return tempDecals;
            }
        }

        /// <summary>
        /// A name replacement from the last mod that has one wins over the card's own name.
        /// </summary>
        public string DisplayedNameEnglish
        {
            get
            {
                string nameReplacement = GetNameReplacement();
                if (nameReplacement != null)
                {
                    return nameReplacement;
                }
                return displayedName;
            }
        }

        /// <summary>
        /// A replaced name (such as one the player typed) is shown as it is; the card's own name is
        /// translated.
        /// </summary>
        public string DisplayedNameLocalized
        {
            get
            {
                string nameReplacement = GetNameReplacement();
                if (nameReplacement != null)
                {
                    return nameReplacement;
                }
                return Localization.Translate(displayedName);
            }
        }

        public int Attack
        {
            get
            {
                int attack = baseAttack;
                foreach (CardModificationInfo mod in Mods)
                {
                    attack += mod.attackAdjustment;
                }
                return attack;
            }
        }

        public int Health
        {
            get
            {
                int health = baseHealth;
                foreach (CardModificationInfo mod in Mods)
                {
                    health += mod.healthAdjustment;
                }
                return health;
            }
        }

        public int BloodCost
        {
            get
            {
                int bloodCost = cost;
                foreach (CardModificationInfo mod in Mods)
                {
                    bloodCost += mod.bloodCostAdjustment;
                }
                return Mathf.Max(0, bloodCost);
            }
        }

        public int BonesCost
        {
            get
            {
                int bones = bonesCost;
                foreach (CardModificationInfo mod in Mods)
                {
                    bones += mod.bonesCostAdjustment;
                }
                return Mathf.Max(0, bones);
            }
        }

        public int EnergyCost
        {
            get
            {
                int energy = energyCost;
                foreach (CardModificationInfo mod in Mods)
                {
                    energy += mod.energyCostAdjustment;
                }
                return Mathf.Max(0, energy);
            }
        }

        /// <summary>
        /// Empty when any mod nullifies the gems cost; otherwise the card's gems plus those the
        /// mods add.
        /// </summary>
        public List<GemType> GemsCost
        {
            get
            {
                List<GemType> gems = new List<GemType>();
                if (Mods.Exists((CardModificationInfo x) => x.nullifyGemsCost))
                {
                    return gems;
                }
                gems.AddRange(gemsCost);
                foreach (CardModificationInfo mod in Mods)
                {
                    gems.AddRange(mod.addGemCost);
                }
                return gems;
            }
        }

        public bool Gemified
        {
            get
            {
                return Mods.Exists((CardModificationInfo x) => x.gemify);
            }
        }

        /// <summary>
        /// The highest of blood cost, bones cost in threes, energy cost in twos (rounded up) and
        /// the number of gems. A card with 1 energy is tier 1; one with 2 bones is tier 0.
        /// </summary>
        public int CostTier
        {
            get
            {
                int tier = Mathf.Max(BloodCost, BonesCost / 3);
                tier = Mathf.Max(tier, Mathf.CeilToInt(EnergyCost / 2f));
                return Mathf.Max(tier, GemsCost.Count);
            }
        }

        /// <summary>
        /// Attack counts double, health single, plus each ability's power level, as in
        /// CardModificationInfo.GetPowerLevel.
        /// </summary>
        public int PowerLevel
        {
            get
            {
                int power = Attack * 2 + Health;
                foreach (Ability ability in Abilities)
                {
                    power += AbilitiesUtil.GetInfo(ability).powerLevel;
                }
                return power;
            }
        }

        /// <summary>
        /// The card's own abilities, without those added by mods.
        /// </summary>
        public List<Ability> DefaultAbilities
        {
            get
            {
                return new List<Ability>(abilities);
            }
        }

        /// <summary>
        /// The card's own abilities, then each mod's, less any a mod negates. Only the last copy
        /// of a non-stacking ability is kept.
        /// </summary>
        public List<Ability> Abilities
        {
            get
            {
                List<Ability> list = new List<Ability>(abilities);
                foreach (CardModificationInfo mod in Mods)
                {
                    list.AddRange(mod.abilities);
                }
                foreach (CardModificationInfo mod in Mods)
                {
                    list.RemoveAll((Ability x) => mod.negateAbilities.Contains(x));
                }
                return AbilitiesUtil.RemoveNonDistinctNonStacking(list);
            }
        }

        public int NumAbilities
        {
            get
            {
                return Abilities.Count;
            }
        }

        public List<SpecialTriggeredAbility> SpecialAbilities
        {
            get
            {
                List<SpecialTriggeredAbility> list = new List<SpecialTriggeredAbility>(specialAbilities);
                foreach (CardModificationInfo mod in Mods)
                {
                    list.AddRange(mod.specialAbilities);
                }
                return list;
            }
        }

        /// <summary>
        /// The stat icon of the last mod that sets one, else the card's own.
        /// </summary>
        public SpecialStatIcon SpecialStatIcon
        {
            get
            {
                SpecialStatIcon icon = specialStatIcon;
                foreach (CardModificationInfo mod in Mods)
                {
                    if (mod.statIcon != SpecialStatIcon.None)
                    {
                        icon = mod.statIcon;
                    }
                }
                return icon;
            }
        }

        public GameObject AnimatedPortrait
        {
            get
            {
                return animatedPortrait;
            }
        }

        /// <summary>
        /// The card's decals, then the temporary ones, then each mod's decals loaded by id.
        /// </summary>
        public List<Texture> Decals
        {
            get
            {
                List<Texture> list = new List<Texture>(decals);
                list.AddRange(TempDecals);
                foreach (CardModificationInfo mod in Mods)
                {
                    foreach (string decalId in mod.DecalIds)
                    {
                        list.Add(ResourceBank.Get<Texture>(CardDisplayer3D.DECAL_TEXTURE_PATH + decalId));
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Terrain cards cannot be sacrificed.
        /// </summary>
        public bool Sacrificable
        {
            get
            {
                return !HasTrait(Trait.Terrain);
            }
        }

        public bool HasAbility(Ability ability)
        {
            return Abilities.Contains(ability);
        }

        public bool HasConduitAbility()
        {
            return Abilities.Exists((Ability x) => AbilitiesUtil.GetInfo(x).conduit);
        }

        /// <summary>
        /// Cell abilities are the ones named Cell..., which work only inside a conduit circuit.
        /// </summary>
        public bool HasCellAbility()
        {
            return Abilities.Exists((Ability x) => x.ToString().StartsWith("Cell"));
        }

        public bool HasTrait(Trait trait)
        {
            return traits.Contains(trait);
        }

        public bool IsOfTribe(Tribe tribe)
        {
            return tribes.Contains(tribe);
        }

        public bool HasModFromCardMerge()
        {
            return Mods.Exists((CardModificationInfo x) => x.fromCardMerge);
        }

        /// <summary>
        /// Removes one copy of the ability from this copy's own abilities.
        /// </summary>
        public void RemoveBaseAbility(Ability ability)
        {
            abilities.Remove(ability);
        }

        /// <summary>
        /// Copies the card with the same name. The copy gets its own lists and its own copies of
        /// the mods, so changing it leaves the original alone.
        /// </summary>
        public object Clone()
        {
            CardInfo clone = (CardInfo)MemberwiseClone();
            clone.gemsCost = new List<GemType>(gemsCost);
            clone.abilities = new List<Ability>(abilities);
            clone.specialAbilities = new List<SpecialTriggeredAbility>(specialAbilities);
            clone.decals = new List<Texture>(decals);
            clone.metaCategories = new List<CardMetaCategory>(metaCategories);
            clone.tribes = new List<Tribe>(tribes);
            clone.traits = new List<Trait>(traits);
            clone.appearanceBehaviour = new List<CardAppearanceBehaviour.Appearance>(appearanceBehaviour);
            clone.tempDecals = new List<Texture>(TempDecals);
            clone.mods = new List<CardModificationInfo>();
            foreach (CardModificationInfo mod in Mods)
            {
                clone.mods.Add((CardModificationInfo)mod.Clone());
            }
            return clone;
        }

        private string GetNameReplacement()
        {
            string nameReplacement = null;
            foreach (CardModificationInfo mod in Mods)
            {
                if (!string.IsNullOrEmpty(mod.nameReplacement))
                {
                    nameReplacement = mod.nameReplacement;
                }
            }
            return nameReplacement;
        }
    }
}
