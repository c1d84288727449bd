/*
 * Shows a card's price on a sprite tag. Showing is instant, but hiding flashes the tag three times
 * at 0.1 s on and off, about 0.6 s, before it stays hidden. A SetShown(true) during that flash is
 * overridden at the flash's next step.
 */
using System.Collections;
using UnityEngine;

namespace GBC;

public class ShopUIPricetag : ManagedBehaviour
{
	[SerializeField]
	private SpriteRenderer spriteRenderer;

	[SerializeField]
	private PixelText priceText;

	public int Price { get; private set; }

	public void SetShown(bool shown)
	{
		if (shown)
		{
			spriteRenderer.enabled = shown;
			priceText.gameObject.SetActive(shown);
		}
		else
		{
			StartCoroutine(FlashPriceTagThenHide());
		}
	}

	public void SetPrice(int price)
	{
		Price = price;
		priceText.SetText(price.ToString());
	}

	private IEnumerator FlashPriceTagThenHide()
	{
		for (int i = 0; i < 3; i++)
		{
			spriteRenderer.enabled = true;
			priceText.gameObject.SetActive(true);
			yield return new WaitForSeconds(0.1f);
			spriteRenderer.enabled = false;
			priceText.gameObject.SetActive(false);
			yield return new WaitForSeconds(0.1f);
		}
	}
}
