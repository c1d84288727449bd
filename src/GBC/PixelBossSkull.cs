/*
 * Shows the boss's remaining lives by setting the skull sprite, activating the numeral and
 * displaying the given count.
 */
using DiskCardGame;
using UnityEngine;

namespace GBC
{
	public class PixelBossSkull : Singleton<PixelBossSkull>
	{
		[SerializeField] private PixelNumeral numeral;
		[SerializeField] private Sprite skullSprite;
		[SerializeField] private SpriteRenderer skullRenderer;

		public void ShowLives(int lives)
		{
			skullRenderer.sprite = skullSprite;
			numeral.gameObject.SetActive(true);
			numeral.DisplayValue(lives);
		}
	}
}
