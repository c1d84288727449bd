/*
 * Draws one CompositeBattleRule on a painting: trigger wording and colour on the top half, and the
 * effect's description and colour on the bottom, each text also written to a shadow copy. The same
 * component sits on the P03 CreateRule face during editing, where CanvasBattleSequencer also
 * moves, scales and resets the painting transform. It also sits under each render camera that
 * RulePaintingManager spawns for the orbiting paintings.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using Pixelplacement;
using DiskCardGame.CompositeRules;

namespace DiskCardGame
{
    public class CompositeRuleDisplayer : ManagedBehaviour
    {
        [SerializeField]
        private TextMeshPro triggerPrefixText;

        [SerializeField]
        private TextMeshPro triggerText;

        [SerializeField]
        private TextMeshPro triggerShadowText;

        [SerializeField]
        private TextMeshPro effectText;

        [SerializeField]
        private TextMeshPro effectShadowText;

        [SerializeField]
        private List<SpriteRenderer> topHalfColoredSprites;

        [SerializeField]
        private List<SpriteRenderer> bottomHalfColoredSprites;

        [SerializeField]
        [Header("Moving Painting")]
        private Transform painting;

        /// <summary>
        /// Stops any running tween on the painting first so quick hover in and out don't fight;
        /// true scales to 0.3, false back to 1, over 0.1 seconds.
        /// </summary>
        public void SetPaintingZoomed(bool zoomedOut)
        {
            Tween.Stop(this.painting.GetInstanceID());
            Tween.LocalScale(
                this.painting,
                zoomedOut ? Vector2.one * 0.3f : Vector2.one,
                0.1f,
                0f,
                Tween.EaseInOut
            );
        }

        public void MovingPaintingOffscreen()
        {
            // Moves the painting to local (0, 10); ResetPainting brings it back before the next
            // edit.
            Tween.LocalPosition(this.painting, new Vector2(0f, 10f), 0.1f, 0f, Tween.EaseIn);
        }

        public void ResetPainting()
        {
            this.painting.localPosition = Vector2.zero;
            this.painting.localScale = Vector2.one;
        }

        public void DisplayRule(CompositeBattleRule rule)
        {
            string triggerString = "";
            // Trigger.None and any trigger without a case leave the text empty.
            switch (rule.trigger)
            {
                case Trigger.Upkeep:
                    triggerString = Localization.Translate("YOUR TURN STARTS");
                    break;
                case Trigger.OtherCardResolve:
                    triggerString = Localization.Translate("YOU PLAY A CARD");
                    break;
                case Trigger.CardGettingAttacked:
                    triggerString = Localization.Translate("A CARD IS ATTACKED");
                    break;
                case Trigger.OtherCardDie:
                    triggerString = Localization.Translate("A CARD DIES");
                    break;
                default:
                    break;
            }
            this.triggerText.SetText(triggerString);
            this.triggerShadowText.SetText(triggerString);

            // Don't display prefix ("YOURS: ")
            if (rule.trigger != Trigger.None)
            {
                // With a trigger set, the prefix shows and every top-half sprite takes that
                // trigger's colour.
                this.triggerPrefixText.gameObject.SetActive(true);
                this.topHalfColoredSprites.ForEach((SpriteRenderer x) => x.color = GetColorForTrigger(rule.trigger));
            }
            else
            {
                // With no trigger, the prefix is hidden and the top sprites are fully transparent.
                this.triggerPrefixText.gameObject.SetActive(false);
                this.topHalfColoredSprites.ForEach((SpriteRenderer x) => x.color = new Color(0, 0, 0, 0));
            }

            // Don't display effect ("...NOTHING")
            if (rule.effect != null)
            {
                // The description is upper-cased through Localization before it is written to both
                // texts.
                string effectString = Localization.ToUpper(rule.effect.Description);
                this.effectText.SetText(effectString);
                this.effectShadowText.SetText(effectString);
                this.bottomHalfColoredSprites.ForEach((SpriteRenderer x) => x.color = rule.effect.Color);

                // Show words in "black" if rule effect is more rules
                if (rule.effect is MakeNewRuleEffect)
                {
                    // The shadow text is cleared, so only the near-black text remains.
                    this.effectText.color = GameColors.Instance.nearBlack;
                    this.effectShadowText.SetText("");
                }
            }
            else
            {
                // With no effect yet, both texts are emptied and the bottom sprites are made
                // transparent.
                this.effectText.SetText("");
                this.effectShadowText.SetText("");

                this.bottomHalfColoredSprites.ForEach((SpriteRenderer x) => x.color = new Color(0, 0, 0, 0));
            }
        }

        private Color GetColorForTrigger(Trigger t)
        {
            // Upkeep has no case of its own and falls through to the default dark blue.
            switch (t)
            {
                case Trigger.OtherCardResolve:
                    return GameColors.Instance.darkLimeGreen;
                case Trigger.CardGettingAttacked:
                    return GameColors.Instance.orange;
                case Trigger.OtherCardDie:
                    return GameColors.Instance.darkRed;
                default:
                    return GameColors.Instance.darkBlue;
            }
        }
    }
}
