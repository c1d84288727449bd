using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
    /// <summary>
    /// The large preview of a pixel card with its name and the descriptions of its sigils.
    /// </summary>
    public class CardPreviewPanel : Singleton<CardPreviewPanel>
    {
        [SerializeField]
        private PixelCardDisplayer cardDisplayer;

        [SerializeField]
        private PixelText nameText;

        [SerializeField]
        private PixelText descriptionText;

        /// <summary>
        /// A playable card, when given, supplies its live state to the displayer.
        /// </summary>
        public void DisplayCard(CardRenderInfo renderInfo, PlayableCard playableCard = null, bool playSound = false)
        {
            this.cardDisplayer.DisplayInfo(renderInfo, playableCard);
            string cardName = string.IsNullOrEmpty(renderInfo.nameOverride) ? renderInfo.baseInfo.DisplayedNameLocalized : Localization.Translate(renderInfo.nameOverride);
            this.SetNameAndDescriptionText(cardName, GetAbilitiesDescription(renderInfo));
            if (playSound)
            {
                AudioController.Instance.PlaySound2D("chipBlip2", MixerGroup.GBCSFX, 0.4f, 0f, null, null, null, null, false);
            }
        }

        public void SetNameAndDescriptionText(string name, string description)
        {
            this.nameText.SetText(name, false);
            this.descriptionText.SetText(description, true);
        }

        /// <summary>
        /// One line per distinct sigil, from the card and its temporary mods: "Name: description".
        /// </summary>
        private static string GetAbilitiesDescription(CardRenderInfo renderInfo)
        {
            List<Ability> abilities = new List<Ability>(renderInfo.baseInfo.Abilities);
            renderInfo.temporaryMods.ForEach(delegate(CardModificationInfo x)
            {
                abilities.AddRange(x.abilities);
            });
            List<string> lines = new List<string>();
            foreach (Ability ability in abilities)
            {
                AbilityInfo info = AbilitiesUtil.GetInfo(ability);
                string line = Localization.Translate(info.rulebookName) + ": " + info.LocalizedRulebookDescription.Replace("[creature]", Localization.Translate("this card"));
                if (!lines.Contains(line))
                {
                    lines.Add(line);
                }
            }
            return string.Join("\n", lines);
        }
    }
}
