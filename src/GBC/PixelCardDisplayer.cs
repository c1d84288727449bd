/*
 * Draws a card's data on the pixel card: name, attack and health text, ability icons, portrait,
 * special stat icons, and a background chosen by rarity and the terrain trait. Every stat text
 * setter writes to both the normal and the queued text, so switching to queued mode, which hides
 * the base elements and shows a compact set with a copied portrait, needs no separate stat update.
 * DisplaySpecialStatIcons takes the special stat icon from the inherited info field but takes the
 * other flags from renderInfo.
 */
using System;
using UnityEngine;
using Sirenix.OdinInspector;
using System.Collections.Generic;
using System.Linq;
using DiskCardGame;

namespace GBC
{
	public class PixelCardDisplayer : CardDisplayer
	{
		[Title("Text References", null, TitleAlignments.Left, true, true)]
		[SerializeField] protected PixelText nameText;
		[SerializeField] protected PixelText healthText;
		[SerializeField] protected PixelText attackText;

		[Title("Ability Icons", null, TitleAlignments.Left, true, true)]
		[SerializeField] private PixelCardAbilityIcons abilityIcons;

		[Title("Special Stat Icons", null, TitleAlignments.Left, true, true)]
		[SerializeField] private SpriteRenderer specialAttackIcon;
		[SerializeField] private SpriteRenderer specialHealthIcon;

		[Title("Queued Mode", null, TitleAlignments.Left, true, true)]
		[SerializeField] private GameObject cardElements;
		public GameObject CardElements { get { return cardElements; } }

		[SerializeField] private GameObject queuedCardElements;

		[SerializeField] private SpriteRenderer queuedPortrait;
		[SerializeField] protected PixelText queuedHealthText;
		[SerializeField] protected PixelText queuedAttackText;

		[SerializeField] private SpriteRenderer queuedSpecialAttackIcon;
		[SerializeField] private SpriteRenderer queuedSpecialHealthIcon;

		[Title("Card Background", null, TitleAlignments.Left, true, true)]
		[SerializeField] private SpriteRenderer stitchesRenderer;
		[SerializeField] private SpriteRenderer rareDetailRenderer;
		[SerializeField] private List<Sprite> rareCardDetails;
		[FoldoutGroup("Background Sprites")]
		[SerializeField] private Sprite defaultCardBackground;
		[FoldoutGroup("Background Sprites")]
		[SerializeField] private Sprite rareCardBackground;
		[FoldoutGroup("Background Sprites")]
		[SerializeField] private Sprite terrainCardBackground;
		[FoldoutGroup("Background Sprites")]
		[SerializeField] private Sprite rareTerrainCardBackground;

		public void SetQueuedDisplayMode(bool queued)
		{
			SetBaseElementsHidden(queued);

			queuedCardElements.SetActive(queued);
			// The portrait is copied once at call time and is not tracked afterwards.
			queuedPortrait.sprite = portraitRenderer.sprite;
		}

		public void SetBaseElementsHidden(bool hidden)
		{
			// Hides the card frame sprite on this object together with the child elements.
			GetComponent<SpriteRenderer>().enabled = !hidden;
			cardElements.SetActive(!hidden);
		}

		public void ReplaceBackgroundSprites(Sprite regularBackground, Sprite rareBackground)
		{
			// Afterwards terrain and non-terrain cards share the same backgrounds, so only rarity
			// still changes the sprite.
			defaultCardBackground = terrainCardBackground = regularBackground;
			rareCardBackground = rareTerrainCardBackground = rareBackground;

			// Refreshes at once only if a card is already displayed. Otherwise the new sprites
			// take effect on the next DisplayInfo call that has base info.
			if (info != null)
				UpdateBackground(info);
		}

		public override void DisplayInfo(CardRenderInfo renderInfo, PlayableCard playableCard)
		{
			base.DisplayInfo(renderInfo, playableCard);

			// When the render info or its base info is missing, only the portrait is cleared, and
			// the icons, background and special stats keep what they showed before.
			if (renderInfo == null || renderInfo.baseInfo == null)
			{
				SetPortrait(null);
				return;
			}

			if (abilityIcons != null)
				abilityIcons.DisplayAbilities(renderInfo, playableCard);

			SetPortrait(renderInfo.baseInfo.pixelPortrait);
			DisplaySpecialStatIcons(renderInfo);

			UpdateBackground(renderInfo.baseInfo);
		}

		private void UpdateBackground(CardInfo info)
		{
			bool rare = info.metaCategories.Contains(CardMetaCategory.Rare);
			bool terrain = info.HasTrait(Trait.Terrain);

			if (stitchesRenderer != null)
				stitchesRenderer.enabled = info.HasTrait(Trait.Fused);

			SpriteRenderer renderer = GetComponent<SpriteRenderer>();
			if (renderer != null)
			{
				// Terrain is checked first, so a rare terrain card gets rareTerrainCardBackground
				// and a rare non-terrain card gets rareCardBackground.
				renderer.sprite = terrain ?
					(rare ? rareTerrainCardBackground : terrainCardBackground) :
					(rare ? rareCardBackground : defaultCardBackground);

				if (rare)
					rareDetailRenderer.sprite = rareCardDetails[(int)info.temple];
				else
					rareDetailRenderer.sprite = null;
			}
		}

		protected override void SetName(string name)
		{
			if (nameText != null)
				nameText.SetText(Localization.Translate(name));
		}

		protected override void SetAttackHidden(bool hidden)
		{
			if (attackText != null)
				attackText.SetShown(!hidden);

			if (queuedAttackText != null)
				queuedAttackText.SetShown(!hidden);
		}

		protected override void SetHealthHidden(bool hidden)
		{
			if (healthText != null)
				healthText.SetShown(!hidden);

			if (queuedHealthText != null)
				queuedHealthText.SetShown(!hidden);
		}

		protected override void SetStatsText(int attack, int health, int minShownHealth = 0)
		{
			string attackStr = Mathf.Max(0, attack).ToString();
			// Attack is never shown below zero, and health is floored at minShownHealth instead.
			// For example, attack -1 and health -2 with the default minimum show 0 and 0.
			string healthStr = Mathf.Max(minShownHealth, health).ToString();

			if (attackText != null)
				attackText.SetText(attackStr);
			if (healthText != null)
				healthText.SetText(healthStr);

			if (queuedAttackText != null)
				queuedAttackText.SetText(attackStr);
			if (queuedHealthText != null)
				queuedHealthText.SetText(healthStr);
		}

		protected override void SetNameTextColor(Color color)
		{
			if (nameText != null)
				nameText.SetColor(color);
		}

		protected override void SetAttackTextColor(Color color)
		{
			if (attackText != null)
				attackText.SetColor(color);

			// Unity's implicit bool conversion is used here, which treats a destroyed object as
			// missing, just like the != null checks above.
			if (queuedAttackText)
				queuedAttackText.SetColor(color);
		}

		protected override void SetHealthTextColor(Color color)
		{
			if (healthText != null)
				healthText.SetColor(color);

			if (queuedHealthText)
				queuedHealthText.SetColor(color);
		}

		private void DisplaySpecialStatIcons(CardRenderInfo renderInfo)
		{
			// The icon path runs only when the card has a special stat icon and
			// renderInfo.showSpecialStats is false. The icon then hides whichever stat numbers it
			// applies to.
			if (info.SpecialStatIcon != SpecialStatIcon.None && !renderInfo.showSpecialStats)
			{
				StatIconInfo iconInfo = StatIconInfo.GetIconInfo(info.SpecialStatIcon);
				specialAttackIcon.sprite = specialHealthIcon.sprite = iconInfo.pixelIconGraphic;
				specialAttackIcon.enabled = iconInfo.appliesToAttack;
				SetAttackHidden(iconInfo.appliesToAttack);

				specialHealthIcon.enabled = iconInfo.appliesToHealth;
				SetHealthHidden(iconInfo.appliesToHealth);
			}
			else
			{
				// Both icons are turned off, and stat visibility falls back to the render info's
				// hidden flags.
				specialAttackIcon.enabled = specialHealthIcon.enabled = false;
				SetAttackHidden(renderInfo.hiddenAttack);
				SetHealthHidden(renderInfo.hiddenHealth);
			}

			// The queued icons copy whatever the main icons ended up with, so they are set after
			// both branches.
			if (queuedSpecialAttackIcon != null)
			{
				queuedSpecialAttackIcon.sprite = specialAttackIcon.sprite;
				queuedSpecialAttackIcon.enabled = specialAttackIcon.enabled;
			}

			if (queuedSpecialHealthIcon != null)
			{
				queuedSpecialHealthIcon.sprite = specialHealthIcon.sprite;
				queuedSpecialHealthIcon.enabled = specialHealthIcon.enabled;
			}
		}
	}
}
