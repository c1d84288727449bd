/*
 * Rebuilds a card face's sigil icons from the card's info and its temporary mods, then lets
 * callers tint, flip, retexture or shift the icons that are showing. UpdateAbilityIcons decides
 * which icons are active and what each one shows. GetDefaultIcons and FindIcon search only the
 * active icons, so the tint, flip and texture calls act on whatever the last update left on
 * screen. Card.RenderCard calls the update on every render, passing the render info's temporary
 * mods and, for playable cards, their hidden abilities.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DiskCardGame
{
    /// <summary>
    /// The sigil icons on a 3D card face. The card's own sigils fill the default icon group for
    /// their number; sigils that only mods give use the extra icons.
    /// </summary>
    public class CardAbilityIcons : ManagedBehaviour
    {
        /// <summary>
        /// Hidden abilities get no icon. Only the group matching the number of default sigils is
        /// shown.
        /// </summary>
        public void UpdateAbilityIcons(CardInfo info, List<CardModificationInfo> mods, PlayableCard playableCard, List<Ability> hiddenAbilities)
        {
            // A sigil listed twice in info.Abilities collapses to one entry, so it counts once
            // when the icon group is picked.
            List<Ability> defaultAbilities = new List<Ability>();
            foreach (Ability ability in info.Abilities)
            {
                if (!defaultAbilities.Contains(ability) && (hiddenAbilities == null || !hiddenAbilities.Contains(ability)))
                {
                    defaultAbilities.Add(ability);
                }
            }
            // A mod sigil the card already has by default is skipped, so it never gets two icons;
            // e.g. defaults [A, B] and mods giving [B, C] leave modAbilities as [C].
            List<Ability> modAbilities = new List<Ability>();
            if (mods != null)
            {
                foreach (Ability ability in AbilitiesUtil.GetAbilitiesFromMods(mods))
                {
                    if (!defaultAbilities.Contains(ability) && !modAbilities.Contains(ability) && (hiddenAbilities == null || !hiddenAbilities.Contains(ability)))
                    {
                        modAbilities.Add(ability);
                    }
                }
            }
            for (int i = 0; i < this.defaultIconGroups.Count; i++)
            {
                // With three default sigils only group 2 is active. With none, Count - 1 is -1, so
                // every group is hidden. With more sigils than groups, no group matches and none
                // is shown.
                bool shown = i == defaultAbilities.Count - 1;
                this.defaultIconGroups[i].SetActive(shown);
                if (shown)
                {
                    AbilityIconInteractable[] icons = this.defaultIconGroups[i].GetComponentsInChildren<AbilityIconInteractable>(true);
                    // Bounding j by both counts keeps the indexes in range; icons past the sigil
                    // count keep whatever they held before.
                    for (int j = 0; j < icons.Length && j < defaultAbilities.Count; j++)
                    {
                        icons[j].AssignAbility(defaultAbilities[j], info, playableCard);
                    }
                }
            }
            for (int i = 0; i < this.extraIcons.Count; i++)
            {
                // Extra icons fill in list order; mod sigils beyond the number of extra icons get
                // no icon.
                bool shown = i < modAbilities.Count;
                this.extraIcons[i].gameObject.SetActive(shown);
                if (shown)
                {
                    this.extraIcons[i].AssignAbility(modAbilities[i], info, playableCard);
                }
            }
        }

        /// <summary>
        /// Charged sigils, those of a card inside a conduit circuit, glow blue instead.
        /// </summary>
        public void SetColorOfDefaultIcons(Color color, bool charged = false)
        {
            // Only icons in active default groups are tinted; the extra icons keep their colour.
            Color iconColor = charged ? GameColors.Instance.brightBlue : color;
            foreach (AbilityIconInteractable icon in this.GetDefaultIcons())
            {
                Renderer iconRenderer = icon.GetComponent<Renderer>();
                if (iconRenderer != null)
                {
                    iconRenderer.material.color = iconColor;
                }
            }
        }

        public void SetIconFlipped(Ability ability, bool flipped)
        {
            // A sigil with no active icon is ignored without error.
            AbilityIconInteractable icon = this.FindIcon(ability);
            if (icon != null)
            {
                icon.SetFlipped(flipped);
            }
        }

        public void ChangeIconForAbility(Ability ability, Texture texture)
        {
            AbilityIconInteractable icon = this.FindIcon(ability);
            if (icon != null && icon.GetComponent<Renderer>() != null)
            {
                icon.GetComponent<Renderer>().material.mainTexture = texture;
            }
        }

        /// <summary>
        /// Offsets are measured from the groups' first positions, so repeated calls do not add up.
        /// </summary>
        public void OffsetDefaultIconsPosition(Vector2 offset)
        {
            // The first positions are captured on the first call, so any move made to the groups
            // before then becomes part of the base.
            if (this.defaultGroupPositions == null)
            {
                this.defaultGroupPositions = new List<Vector3>();
                foreach (GameObject group in this.defaultIconGroups)
                {
                    this.defaultGroupPositions.Add(group.transform.localPosition);
                }
            }
            for (int i = 0; i < this.defaultIconGroups.Count; i++)
            {
                // E.g. a first position of (0, 1, 0) and an offset of (0.2, 0) give (0.2, 1, 0),
                // however many times this runs.
                this.defaultIconGroups[i].transform.localPosition = this.defaultGroupPositions[i] + (Vector3)offset;
            }
        }

        private List<AbilityIconInteractable> GetDefaultIcons()
        {
            List<AbilityIconInteractable> icons = new List<AbilityIconInteractable>();
            foreach (GameObject group in this.defaultIconGroups)
            {
                // Inactive groups are skipped, even though their icons may still hold an ability
                // from an earlier update.
                if (group.activeSelf)
                {
                    icons.AddRange(group.GetComponentsInChildren<AbilityIconInteractable>(true));
                }
            }
            return icons;
        }

        /// <summary>
        /// Default icons come before extra icons, and the first icon assigned this ability is
        /// returned; the result is null when there is none.
        /// </summary>
        private AbilityIconInteractable FindIcon(Ability ability)
        {
            List<AbilityIconInteractable> icons = this.GetDefaultIcons();
            icons.AddRange(this.extraIcons.FindAll((AbilityIconInteractable x) => x.gameObject.activeSelf));
            return icons.Find((AbilityIconInteractable x) => x.AbilityAssigned && x.Ability == ability);
        }

        /// <summary>
        /// Group i holds the icons for i + 1 sigils.
        /// </summary>
        [SerializeField]
        private List<GameObject> defaultIconGroups = new List<GameObject>();

        /// <summary>
        /// Shown in list order, one per mod-only sigil.
        /// </summary>
        [SerializeField]
        private List<AbilityIconInteractable> extraIcons = new List<AbilityIconInteractable>();

        /// <summary>
        /// Null until OffsetDefaultIconsPosition first runs; its entries line up by index with
        /// defaultIconGroups.
        /// </summary>
        private List<Vector3> defaultGroupPositions;
    }
}
