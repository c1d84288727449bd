/*
 * A 2D selectable card for pixel menus. Hovering shows a border, and interaction being disabled
 * hides it. A count overlay shows how many copies remain and fades the card at zero. A new badge
 * picks its English or non-English sprite.
 */
using System.Collections.Generic;
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class PixelSelectableCard : Card
	{
		[SerializeField]
		private GameObject pixelBorder;

		[SerializeField]
		private SpriteRenderer countRenderer;

		[SerializeField]
		private SpriteRenderer fadeRenderer;

		[SerializeField]
		private GameObject newBadgeParent;

		[SerializeField]
		private GameObject newBadgeEnglishSprite;

		[SerializeField]
		private GameObject newBadgeNonEnglishSprite;

		public override CursorType CursorType => CursorTypeOverride;

		/// <summary>
		/// CursorType returns whatever is set here, so callers choose the cursor for this card.
		/// </summary>
		public CursorType CursorTypeOverride { get; set; }

		public bool Faded => fadeRenderer.gameObject.activeSelf;

		protected override bool CollisionIs2D => true;

		public void SetNewBadgeShown(bool shown)
		{
			newBadgeParent.SetActive(shown);
			newBadgeEnglishSprite.SetActive(Localization.CurrentLanguage == Language.English);
			newBadgeNonEnglishSprite.SetActive(Localization.CurrentLanguage != Language.English);
		}

		public void ShowCount(int count)
		{
			// Counts above 1 get a number sprite. A count of 1 shows none, and 0 or less also
			// fades the card; for example, 3 shows the 3 sprite unfaded.
			countRenderer.sprite = ((count > 1) ? PixelResourcesManager.GetNumberSprite(count) : null);
			SetFaded(count <= 0);
		}

		public void SetFaded(bool faded)
		{
			fadeRenderer.gameObject.SetActive(faded);
		}

		protected override void OnCursorEnter()
		{
			pixelBorder.SetActive(value: true);
		}

		protected override void OnCursorExit()
		{
			pixelBorder.SetActive(value: false);
		}

		protected override void OnInteractionDisabled()
		{
			pixelBorder.SetActive(value: false);
		}

		/// <summary>
		/// The body is empty, so the base appearance behaviours are not applied to this card.
		/// </summary>
		protected override void ApplyAppearanceBehaviours(List<CardAppearanceBehaviour.Appearance> appearances)
		{
		}
	}
}
